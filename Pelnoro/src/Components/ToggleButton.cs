/*
 * ToggleButton is a pill-shaped button that flips its own toggled state on touch release and
 * records when it was last switched on. ToggleButtonStack hooks each ToggleButton added to it
 * through OnPressed. After every press, the stack treats the most recently switched-on button as
 * the selection, untoggles the rest, can disable the whole group and reports changes through the
 * toggled and untoggled callbacks. The button toggles before invoking OnPressed, so the stack sees
 * the already flipped state. TouchableStackLayout is a separate touchable wrapper around a
 * zero-spacing StackLayout.
 */
using System;
using System.Collections.Generic;

using LANBEREX.IDM.Mobile.Utils.MVVMLight;

using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class ToggleButton : HorizontalIconButton
    {
        public string ToggleId;

        private bool _toggled;
        public bool Toggled => _toggled;

        /// <summary>
        /// Starts at construction time, and SetToggled refreshes it only when switching on.
        /// ToggleButtonStack compares these timestamps to find the newest selection.
        /// </summary>
        public DateTimeOffset LastToggled = DateTimeOffset.Now;

        /// <summary>
        /// A value of -1 means no height is known yet; see GetHeightEstimiate.
        /// </summary>
        private double cachedHeight = -1;

        public ToggleButton() : base()
        {
            IsEnabled = true;

            this.btnLabel.FontFamily = btnLabel.GetFontFamily(btnLabel.FontAttributes);

            // Long labels are cut to the resource-defined line count, with an ellipsis at the end.
            this.btnLabel.MaxLines = (int)Application.Current.Resources["ChatButtonMaxLines"];
            this.btnLabel.LineBreakMode = LineBreakMode.TailTruncation;

            this.btnLabel.FontSize = Utils.ResourceUtil.GetPlatformAdjustedValue<double>("ChatTogglebuttonButtonFontSize");
        }

        protected override void OnTouchEffectAction(Object sender, LANBEREX.Common.Mobile.Effects.Touch.TouchActionEventArgs args)
        {
            // A disabled button ignores touches entirely, which is how a locked group blocks
            // further changes.
            if (!IsEnabled) return;

            // Only the release toggles the button; other touch types pass here without effect.
            if (args.Type == LANBEREX.Common.Mobile.Effects.Touch.TouchActionType.Released)
            {
                SetToggled(!Toggled);

                ResetButtonUI();

                if (PressedCommand != null)
                {
                    PressedCommand.Execute(null);
                }

                if (OnPressed != null)
                {
                    // The stack's OnButtonPressed is subscribed here, so group handling runs after
                    // this button's state has changed.
                    OnPressed(OnPressedValue);
                }

            }
        }

        protected override void UpdateText(string oldText, string newText)
        {
            base.UpdateText(oldText, newText);

            // Get the preffered size of the text, which will be our heightrequest
            float size = (float)LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<ITextSizeService>().MeasureTextSize(newText,
                WidthRequest, btnLabel.FontSize, btnLabel.FontFamily);

            float extraPadding = 8;
            // Height grows with the measured text. For a text size of 20, height is 8 + (20 + 8) /
            // 2 = 22, giving HeightRequest 44 and CornerRadius 22, so the ends are fully round.
            float height = extraPadding + ((size + extraPadding) / 2);
            HeightRequest = height * 2;
            CornerRadius = height;
        }

        public override void ResetButtonUI()
        {
            if (Toggled)
            {
                UpdateOnPressedUI();
            }
            else
            {
                UpdateOnReleasedUI();
            }
        }

        public void SetToggled(bool toggled)
        {
            this._toggled = toggled;

            // Switching off keeps the old timestamp, so only turning a button on makes it the
            // newest.
            if (this._toggled)
                LastToggled = DateTimeOffset.Now;

            ResetButtonUI();
            // Reapplied after the visual reset so that a toggled button keeps full opacity.
            UpdateEnabledLook(IsEnabled);
        }

        // need to not toggle since groups are needed
        protected override void UpdateIsEnabled(bool oldValue, bool newValue)
        {
            // base.UpdateIsEnabled is not called; setting the property value is the only change.
            IsEnabled = (newValue);
        }

        protected override void UpdateEnabledLook(bool enabled)
        {
            base.UpdateEnabledLook(enabled);

            if (Toggled)
            {
                // Keeps the chosen button fully visible even when the group is disabled after a
                // selection.
                Content.Opacity = 1.0;
            }
        }

        public double GetHeightEstimiate(double width)
        {
            // An explicit HeightRequest, such as the one UpdateText sets, wins over measurement
            // and is cached.
            if (HeightRequest != -1)
            {
                cachedHeight = HeightRequest;
            }

            // Measurement with the given width happens only once; later calls return the cache
            // regardless of width.
            if (cachedHeight == -1)
            {

                float size = (float)LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<ITextSizeService>().MeasureTextSize(Text, width, btnLabel.FontSize, btnLabel.FontFamily);
                float extraPadding = 8;
                float height = extraPadding + ((size + extraPadding) / 2);

                // Uses the same formula as UpdateText: a measured size of 20 gives 44.
                cachedHeight = height * 2;
            }

            return cachedHeight;
        }
    }

    public class ToggleButtonStack : StackLayout
    {
        protected List<ToggleButton> toggleButtons = new List<ToggleButton>();
        protected ToggleButton ToggledButton;

        public ToggleCallback OnToggledCallback = null;
        public ToggleCallback OnUntoggledCallback = null;

        public ToggleButtonStack() : base()
        {
        }

        public int Count
        {
            get => Children.Count;
        }

        bool lockGroupOnSelection = true;
        public bool LockGroupOnSelection
        {
            set => lockGroupOnSelection = value;
            get => lockGroupOnSelection;
        }

        /// <summary>
        /// Only ToggleButton children are tracked and hooked. Other views are added but ignored,
        /// though Count includes them.
        /// </summary>
        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);

            if (child is ToggleButton toggleButton)
            {
                toggleButtons.Add(child as ToggleButton);
                (child as PressableButton).OnPressed += OnButtonPressed;
            }
        }

        public void AddToggleButton(ToggleButton button)
        {
            Children.Add(button);
        }

        public void OnButtonPressed(Object value)
        {
            // The button with the newest LastToggled counts as the selection only if it is still
            // on; otherwise the stack has no selection.
            ToggleButton lastToggled = GetLastButtonToggled();
            ToggleButton prevLastToggled = ToggledButton;

            if (lastToggled != null && lastToggled.Toggled)
            {
                ToggledButton = lastToggled;
            }
            else
            {
                ToggledButton = null;
            }

            for (int i = 0; i < toggleButtons.Count; i++)
            {
                ToggleButton button = toggleButtons[i];
                // With the default LockGroupOnSelection of true, every button, including the
                // chosen one, is disabled after the first press.
                button.IsEnabled = !LockGroupOnSelection;
                if (button != lastToggled)
                {
                    button.SetToggled(false);
                }

                // Redraws each button from its current state, including the chosen one.
                button.ResetButtonUI();
            }

            // If the button exists
            if (lastToggled != null)
            {
                if (lastToggled.Toggled && OnToggledCallback != null)
                {
                    OnToggledCallback(lastToggled);
                }
                else if (!lastToggled.Toggled && OnUntoggledCallback != null)
                {
                    OnUntoggledCallback(lastToggled);
                }
            }

            // Reports the selection held before this press, after the callbacks for the newest
            // button have run.
            if (prevLastToggled != null && OnUntoggledCallback != null)
            {
                OnUntoggledCallback(prevLastToggled);
            }
        }

        /// <summary>
        /// Returns null only when no ToggleButton has been added. On a tie the earlier button is
        /// kept, because the comparison is strict.
        /// </summary>
        public ToggleButton GetLastButtonToggled()
        {
            ToggleButton lastButton = null;

            for (int i = 0; i < toggleButtons.Count; i++)
            {
                if (lastButton == null)
                {
                    lastButton = toggleButtons[i];
                }
                else if (lastButton.LastToggled.CompareTo(toggleButtons[i].LastToggled) < 0)
                {
                    lastButton = toggleButtons[i];
                }
            }
            return lastButton;
        }
    }

    public class TouchableStackLayout : TouchableView
    {
        public TouchableStackLayout() : base()
        {
            StackLayout newLayout = new StackLayout { Spacing = 0 };
            Content = newLayout;
            // The same StackLayout serves as the content and as the touch target; AddChild reaches
            // it by casting Content.
            TouchableLayout = newLayout;
        }

        public void AddChild(View child)
        {
            (Content as StackLayout).Children.Add(child);
        }
    }
}
