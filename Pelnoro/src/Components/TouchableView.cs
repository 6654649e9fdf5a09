using System.Windows.Input;
using LANBEREX.Common.Mobile.Effects.Touch;
using Xamarin.Forms;

namespace Pelnoro.Components
{
    /// <summary>
    /// A view that runs ClickedCommand when a touch of its TouchableLayout is released on it. The
    /// command gets ClickedParameter, or the view's binding context when none is set.
    /// </summary>
    public class TouchableView : ContentView
    {
        public static readonly BindableProperty ClickedCommandProperty =
            BindableProperty.Create(nameof(ClickedCommand), typeof(ICommand), typeof(TouchableView));

        public static readonly BindableProperty ClickedParameterProperty =
            BindableProperty.Create(nameof(ClickedParameter), typeof(object), typeof(TouchableView));

        View _touchableLayout;

        public ICommand ClickedCommand
        {
            get => (ICommand)GetValue(ClickedCommandProperty);
            set => SetValue(ClickedCommandProperty, value);
        }

        public object ClickedParameter
        {
            get => GetValue(ClickedParameterProperty);
            set => SetValue(ClickedParameterProperty, value);
        }

        /// <summary>
        /// The part of the view that takes the touches.
        /// </summary>
        public View TouchableLayout
        {
            get => _touchableLayout;
            set
            {
                _touchableLayout = value;
                var touchEffect = new TouchEffect { Capture = true };
                touchEffect.TouchAction += OnTouchEffectAction;
                _touchableLayout.Effects.Add(touchEffect);
            }
        }

        /// <summary>
        /// The view dims while pressed.
        /// </summary>
        protected virtual void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    Opacity = 0.5;
                    break;
                case TouchActionType.Released:
                    Opacity = 1;
                    var parameter = ClickedParameter ?? BindingContext;
                    if (_touchableLayout.PointIsWithinBounds(args.Location) && ClickedCommand?.CanExecute(parameter) == true)
                    {
                        ClickedCommand.Execute(parameter);
                    }
                    break;
                case TouchActionType.Cancelled:
                case TouchActionType.Exited:
                    Opacity = 1;
                    break;
            }
        }
    }
}
