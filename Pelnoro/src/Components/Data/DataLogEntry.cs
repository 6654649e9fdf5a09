/*
 * Lays out a reading as a row of name, right-aligned value field and unit, then an error line
 * hidden at first, then a date picker beside a time picker. Value and DateTime are two-way
 * bindable. Typing writes Value, whose change callback re-checks the value and raises OnChanged.
 * Picking a date or time rebuilds DateTime, whose callback pushes it back into the pickers under a
 * guard flag so the two never feed each other. Range limits come from services located at check
 * time, so checking needs the IoC registry set up.
 */
using System;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Xamarin.Forms;

namespace Pelnoro.Components.Data
{
    /// <summary>
    /// One reading to log: the data type's name, the value with its unit, and the date and time
    /// it was taken. The value is valid when it is a number, in the current culture's format,
    /// within the app's range for its type: blood glucose and insulin between the configured
    /// minimum and maximum, steps a whole number. OnFocused and OnUnfocused follow the value
    /// field; OnChanged follows the value.
    /// </summary>
    public class DataLogEntry : ContentView, IDisposable
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(DataLogEntry), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldV, newV) => ((DataLogEntry)bindable).UpdateValue((string)newV));

        /// <summary>
        /// The default DateTimeOffset.Now is evaluated once, when the static field is created, so
        /// every entry that never sets DateTime starts at that same moment.
        /// </summary>
        public static readonly BindableProperty DateTimeProperty =
            BindableProperty.Create(nameof(DateTime), typeof(DateTimeOffset), typeof(DataLogEntry), DateTimeOffset.Now, BindingMode.TwoWay,
                propertyChanged: (bindable, oldV, newV) => ((DataLogEntry)bindable).UpdateDateTime((DateTimeOffset)newV));

        public static readonly BindableProperty DataTypeNameProperty =
            BindableProperty.Create(nameof(DataTypeName), typeof(string), typeof(DataLogEntry), null,
                propertyChanged: (bindable, oldV, newV) => ((DataLogEntry)bindable)._nameLabel.Text = (string)newV);

        public static readonly BindableProperty DataUnitProperty =
            BindableProperty.Create(nameof(DataUnit), typeof(string), typeof(DataLogEntry), null,
                propertyChanged: (bindable, oldV, newV) => ((DataLogEntry)bindable)._unitLabel.Text = (string)newV);

        readonly BDLabel _nameLabel;
        readonly BDBorderlessEntry _valueEntry;
        readonly BDLabel _unitLabel;
        readonly BDLabel _errorLabel;
        readonly ExtendedDatePicker _datePicker;
        readonly ExtendedTimePicker _timePicker;
        /// <summary>
        /// True only while UpdateDateTime writes the pickers, so their change events do not write
        /// DateTime back in a loop.
        /// </summary>
        bool _updatingDateTime;
        bool _showValue;

        public event EventHandler OnFocused;
        public event EventHandler OnUnfocused;
        public event EventHandler OnChanged;

        public DataLogEntry()
        {
            _nameLabel = new BDLabel { Style = (Style)Application.Current.Resources["Header4Style"], VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            _valueEntry = new BDBorderlessEntry { HorizontalTextAlignment = TextAlignment.End, WidthRequest = 80, VerticalOptions = LayoutOptions.Center };
            _unitLabel = new BDLabel { VerticalOptions = LayoutOptions.Center };
            _errorLabel = new BDLabel { Style = (Style)Application.Current.Resources["ErrorSmallLabelStyle"], IsVisible = false };
            _datePicker = new ExtendedDatePicker { HorizontalOptions = LayoutOptions.StartAndExpand };
            _timePicker = new ExtendedTimePicker { HorizontalOptions = LayoutOptions.End };

            _valueEntry.Focused += (sender, args) => OnFocused?.Invoke(this, EventArgs.Empty);
            _valueEntry.Unfocused += (sender, args) =>
            {
                Validate();
                OnUnfocused?.Invoke(this, EventArgs.Empty);
            };
            // Each keystroke becomes Value; UpdateValue sets the entry text only when it differs,
            // which keeps this from echoing back.
            _valueEntry.TextChanged += (sender, args) => Value = args.NewTextValue;
            _datePicker.DateSelected += (sender, args) => ReadDateTime();
            // The time is followed through PropertyChanged filtered to the Time property's name;
            // every other property change on the picker is ignored.
            _timePicker.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == TimePicker.TimeProperty.PropertyName)
                {
                    ReadDateTime();
                }
            };

            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _nameLabel, _valueEntry, _unitLabel } };
            row.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // With EnableFocus off, a tap on the row does nothing at all: no focus and no
                    // event.
                    if (!EnableFocus)
                    {
                        return;
                    }
                    if (ValueGetsFocusOnTap)
                    {
                        SetFocus(false);
                    }
                    else
                    {
                        OnFocused?.Invoke(this, EventArgs.Empty);
                    }
                })
            });
            Content = new StackLayout
            {
                Spacing = 4,
                Children = { row, _errorLabel, new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _datePicker, _timePicker } } }
            };
            // A bindable property's change callback does not run for its default value, so the
            // pickers are filled by hand here; ShowValue false then hides the unit while Value is
            // empty.
            UpdateDateTime(DateTime);
            ShowValue = false;
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public DateTimeOffset DateTime
        {
            get => (DateTimeOffset)GetValue(DateTimeProperty);
            set => SetValue(DateTimeProperty, value);
        }

        public string DataTypeName
        {
            get => (string)GetValue(DataTypeNameProperty);
            set => SetValue(DataTypeNameProperty, value);
        }

        public string DataUnit
        {
            get => (string)GetValue(DataUnitProperty);
            set => SetValue(DataUnitProperty, value);
        }

        public LogDataType EntryType { get; set; }

        /// <summary>
        /// The medication an insulin dose is of.
        /// </summary>
        public string EntryId { get; set; }

        public int MaxEntryLength
        {
            get => _valueEntry.MaxLength;
            set => _valueEntry.MaxLength = value;
        }

        public Keyboard ValueKeyboard
        {
            get => _valueEntry.Keyboard;
            set => _valueEntry.Keyboard = value;
        }

        /// <summary>
        /// A tap on the row focuses the value field; otherwise the tap only raises OnFocused and
        /// the page decides.
        /// </summary>
        public bool ValueGetsFocusOnTap { get; set; } = true;

        /// <summary>
        /// Whether a tap on the row counts at all.
        /// </summary>
        public bool EnableFocus { get; set; } = true;

        /// <summary>
        /// The unit shows beside the value once there is one, or from the start when set.
        /// </summary>
        public bool ShowValue
        {
            get => _showValue;
            set
            {
                _showValue = value;
                // With ShowValue false and an empty Value the unit is hidden; typing "5" shows it
                // through UpdateValue.
                _unitLabel.IsVisible = value || !string.IsNullOrEmpty(Value);
            }
        }

        public bool IsReadOnly
        {
            get => _valueEntry.IsReadOnly;
            set
            {
                _valueEntry.IsReadOnly = value;
                // Read-only also disables both pickers, so neither the value nor its time can be
                // changed.
                _datePicker.IsEnabled = _timePicker.IsEnabled = !value;
            }
        }

        /// <summary>
        /// Starts false and is set by Validate, so an entry that was never checked reads as
        /// invalid.
        /// </summary>
        public bool IsValid { get; set; }

        public bool HasFocus => _valueEntry.IsFocused;

        /// <summary>
        /// A reading that was logged already (voice logging): its type, name, value, unit, time
        /// and medication.
        /// </summary>
        public DataLogProperties Data
        {
            set
            {
                // Write-only. Value is set last, so its check runs with this reading's type
                // already in place.
                EntryType = value.Type;
                EntryId = value.Id;
                DataTypeName = value.DisplayName;
                DataUnit = value.UOM;
                DateTime = value.DateTime;
                Value = value.Value;
            }
        }

        /// <summary>
        /// Focuses the value field, or the date when dateTime is set.
        /// </summary>
        public void SetFocus(bool dateTime = false)
        {
            // The default, false, focuses the value field, which is what a tap on the row uses.
            if (dateTime)
            {
                _datePicker.Focus();
            }
            else
            {
                _valueEntry.Focus();
            }
        }

        /// <summary>
        /// Takes the focus off the value field.
        /// </summary>
        public void ResetFocus()
        {
            _valueEntry.Unfocus();
        }

        /// <summary>
        /// Shows the message under the row, until the value is next checked.
        /// </summary>
        public void ShowError(string message)
        {
            // Validate hides the label again, and Validate runs on every change of Value and
            // whenever the field loses focus.
            _errorLabel.Text = message;
            _errorLabel.IsVisible = true;
        }

        public void SetDataEntryAutomationId(string automationId)
        {
            _valueEntry.AutomationId = automationId;
        }

        public void SetDataUnitLabelAutomationId(string automationId)
        {
            _unitLabel.AutomationId = automationId;
        }

        public void Validate()
        {
            IsValid = ValueInRange(Value);
            _errorLabel.IsVisible = false;
            // An empty value counts as invalid but keeps the normal text colour, so a blank field
            // is not shown in red; only a non-empty invalid value turns red.
            _valueEntry.TextColor = IsValid || string.IsNullOrEmpty(Value)
                ? (Color)Application.Current.Resources["DefaultTextColor"]
                : (Color)Application.Current.Resources["ErrorMessageColor"];
        }

        bool ValueInRange(string value)
        {
            var culture = IoCRegistry.Locate<ILocalize>().GetCurrentCultureInfo();
            // An empty or unreadable value fails here, before any range service is located.
            if (string.IsNullOrEmpty(value) || !value.TryGetCultureSpecificDecimalSeparator(out decimal number, culture))
            {
                return false;
            }

            var personalData = IoCRegistry.Locate<IPersonalDataService>();
            switch (EntryType)
            {
                case LogDataType.BLOOD_GLUCOSE:
                    var min = personalData.GetMinBG();
                    var max = personalData.GetMaxBG();
                    // A missing minimum or maximum leaves that side open, e.g. min 20 with no max
                    // accepts 20 and anything larger; both bounds are inclusive.
                    return (min == null || number >= min.Value) && (max == null || number <= max.Value);
                case LogDataType.INSULIN:
                    // The insulin limits are doubles, so the decimal is converted before the
                    // inclusive comparison.
                    return (double)number >= personalData.GetMinInsulin() && (double)number <= personalData.GetMaxInsulin();
                default:
                    // Every other type, steps included, needs a non-negative whole number: "12"
                    // passes, "12.5" and "-3" fail.
                    return number >= 0 && number == decimal.Truncate(number);
            }
        }

        void UpdateValue(string value)
        {
            // Writing the entry only when the text differs avoids resetting the text being typed
            // and raising TextChanged again.
            if (_valueEntry.Text != value)
            {
                _valueEntry.Text = value;
            }
            _unitLabel.IsVisible = ShowValue || !string.IsNullOrEmpty(value);
            // OnChanged is raised after validation, so its handlers can read an up-to-date
            // IsValid.
            Validate();
            OnChanged?.Invoke(this, EventArgs.Empty);
        }

        void UpdateDateTime(DateTimeOffset dateTime)
        {
            _updatingDateTime = true;
            // The pickers show local time, so a DateTimeOffset with another offset is converted
            // before it is split into date and time.
            _datePicker.Date = dateTime.LocalDateTime.Date;
            _timePicker.Time = dateTime.LocalDateTime.TimeOfDay;
            _updatingDateTime = false;
        }

        void ReadDateTime()
        {
            if (!_updatingDateTime)
            {
                // The picked date plus time is read as a local time, so picking 14:30 gives 14:30
                // at the device's offset.
                DateTime = new DateTimeOffset(_datePicker.Date.Add(_timePicker.Time));
            }
        }

        public void Dispose()
        {
            // Only the three public events are cleared; the handlers the constructor put on the
            // inner views stay attached.
            OnFocused = null;
            OnUnfocused = null;
            OnChanged = null;
        }
    }
}
