/*
 * Renders BorderlessEntry fields with no native background and optional custom padding, and
 * handles number entry in locales whose decimal separator is not a period. For numeric keyboards,
 * OnElementChanged compares the keyboard language reported by the ILocalize service with the
 * current culture. If they differ, or the device matches no WhiteList profile, it switches to a
 * plain text keyboard limited by DecimalInputFilter. Otherwise it adds the decimal flag and
 * rebuilds the key listener through GetDigitsKeyListener, which uses the culture stored in the
 * field.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Pelnoro;
using Pelnoro.Components;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EditText = Android.Widget.EditText;

namespace Pelnoro.Droid.Renderers
{
    public class BorderlessEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Set only in OnElementChanged for numeric entries and passed on by GetDigitsKeyListener;
        /// it stays null until a numeric entry has been set up.
        /// </summary>
        private System.Globalization.CultureInfo culture;

        public BorderlessEntryRenderer(Context context) : base(context)
        {
        }


        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // For platform-specific code, you can access methods and properties on the native control
                Control.Background = null;

                if (e.NewElement != null && e.NewElement is BorderlessEntry)
                {
                    var newEntry = (BorderlessEntry)e.NewElement;
                    // A PaddingLeft of -1 or less leaves the native padding as it is; any larger
                    // value applies all four padding values together.
                    if (newEntry.PaddingLeft > -1)
                    {
                        Control.SetPadding(newEntry.PaddingLeft, newEntry.PaddingTop, newEntry.PaddingRight, newEntry.PaddingBottom);
                    }

                    EditText native = Control;

                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    {
                        native.SetTextCursorDrawable(2131165333);
                    }

                    if (newEntry.Keyboard == Keyboard.Numeric)
                    {
                        culture = System.Globalization.CultureInfo.CurrentCulture;
                        if (native != null)
                        {
                            // If the service or its result is null, localize is null, never equals
                            // the culture name, and the entry falls back to the full keyboard.
                            var localize = IoCRegistry.Locate<ILocalize>(true)?.GetKeyboardLanguage();
                            // For example, a keyboard language of en-US with a current culture of
                            // de-DE fails this comparison and takes the text-keyboard path.
                            if (!String.Equals(localize, culture.Name))
                            {
                                // we need to set the keyboard to DefaultFull. This is the default keyboard as defined by phone settings
                                SetKeyboardToDefaultFullKeyboard(native, culture);
                                return;
                            }

                            else if (!culture.NumberFormat.NumberDecimalSeparator.Equals(".", StringComparison.Ordinal))
                            {
                                // cannot use period (.) as decimalPoint
                                // add the flag "Decimal" to the existing/default flag "Number"
                                native.InputType |= InputTypes.NumberFlagDecimal;
                                // The numeric keyboard is kept only if the device matches at least
                                // one WhiteList profile; otherwise klutzeFlag stays true and the
                                // text keyboard with DecimalInputFilter is used.
                                var profile = PhoneProfile.GetThisPhone();
                                bool klutzeFlag = true;
                                foreach (var phoneCriteria in WhiteList)
                                {
                                    if (phoneCriteria.CriteriaMatchesPhone(profile))
                                    {
                                        klutzeFlag = false;
                                        break;
                                    }
                                }
                                if (klutzeFlag)
                                {
                                    SetKeyboardToDefaultFullKeyboard(native, culture);
                                    return;
                                }
                                // since the KeyListener is overwriting the Opt.InputType
                                // need to reset it so it has the appropriate inputType
                                native.KeyListener = GetDigitsKeyListener(native.InputType);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Replaces the whole input type with plain text without suggestions and clears the
        /// autocorrect and autocomplete flags. It then installs a DecimalInputFilter, replacing any
        /// filters already on the field, so only characters the culture allows get through.
        /// </summary>
        private void SetKeyboardToDefaultFullKeyboard(EditText native, System.Globalization.CultureInfo culture)
        {
            native.InputType = InputTypes.ClassText | InputTypes.TextFlagNoSuggestions;
            native.InputType &= ~InputTypes.TextFlagAutoCorrect;
            native.InputType &= ~InputTypes.TextFlagAutoComplete;
            native.SetFilters(new IInputFilter[] { new DecimalInputFilter(culture) });
        }

        /// <summary>
        /// Builds the digit listener with the stored culture; if that throws, the error is logged
        /// and the base renderer's listener is returned instead.
        /// </summary>
        protected override NumberKeyListener GetDigitsKeyListener(InputTypes inputTypes)
        {
            try
            {
                // Workaround for https://github.com/xamarin/Xamarin.Forms/issues/3349
                return FixedLocalizedDigitsKeyListener.Create(inputTypes, culture);
            }
            catch (Exception ex)
            {
                LANBEREX.Common.Mobile.Core.Logger.Error("Error in DigitKeyListener bug work around", ex);
            }

            return base.GetDigitsKeyListener(inputTypes);
        }

        // List of phone criteria where custom keyboard is forced before default (full) keyboard is used
        public static readonly List<PhoneProfile> WhiteList = new List<PhoneProfile>
        {
            // Some carrier locally modified phones with the full-default keyboard are missing the . (period) button!
            new PhoneProfile("Google",  null, BuildVersionCodes.M),
            new PhoneProfile("Asus", null, BuildVersionCodes.M),
            new PhoneProfile("Motorola", null, BuildVersionCodes.M),
            new PhoneProfile("Huawei", null, BuildVersionCodes.M),
        };

        /// <summary>
        /// Describes a device by manufacturer, model and API level; WhiteList entries use the
        /// fields as criteria, while GetThisPhone fills them with the actual device values.
        /// </summary>
        public class PhoneProfile
        {
            public string Manufacturer { get; set; }
            public string Model { get; set; } // added logic to accept wildcards for model
            public BuildVersionCodes ApiVersion { get; set; }
            public PhoneProfile()
            {
            }

            public PhoneProfile(string manufacturer, string model = null, BuildVersionCodes apiVersion = BuildVersionCodes.M)
            {
                this.Manufacturer = manufacturer;
                this.Model = model;
                this.ApiVersion = apiVersion;
            }

            /// <summary>
            /// Matches when the manufacturer is equal ignoring case, the model is null, "*" or an
            /// exact case-sensitive match, and the device API level is at least ApiVersion. A
            /// criterion with a null Manufacturer never matches. For example, criteria with API M
            /// match a same-maker device on API P, since P is above M.
            /// </summary>
            public bool CriteriaMatchesPhone(PhoneProfile profile)
            {
                if (Manufacturer != null && Manufacturer.Equals(profile.Manufacturer, StringComparison.OrdinalIgnoreCase))
                {
                    // If model is null or wild-card "*" it evaluates to true
                    if (Model == null || Model == "*" || Model.Equals(profile.Model))
                    {
                        if (profile.ApiVersion >= ApiVersion)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            public static PhoneProfile GetThisPhone()
            {
                return new PhoneProfile
                {
                    Manufacturer = Build.Manufacturer,
                    Model = Build.Model,
                    ApiVersion = Build.VERSION.SdkInt
                };
            }
        }
    }

    public class DecimalInputFilter : Java.Lang.Object, IInputFilter
    {
        /// <summary>
        /// Stays null when the service or its character list is unavailable, in which case
        /// FilterFormatted returns null and input is not filtered.
        /// </summary>
        private List<char> validChars;

        public DecimalInputFilter(System.Globalization.CultureInfo culture)
        {
            var validCharList = IoCRegistry.Locate<ILocalize>(true)?.GetValidNumericChars(culture);
            if (validCharList == null)
            {
                return;
            }

            this.validChars = new List<char>();
            // Each entry is read character by character, so the allowed set is every character
            // from every entry combined.
            foreach (var char_list in validCharList)
            {
                for (int i = 0; i < char_list.Length; i++)
                {
                    char ch = char_list[i];
                    this.validChars.Add(ch);
                }
            }
        }

        /// <summary>
        /// Following the Android InputFilter contract, returning null keeps the inserted text
        /// unchanged, and a returned string replaces it. Only characters in validChars are kept:
        /// with digits and a comma allowed, "1a,5" becomes "1,5".
        /// </summary>
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            if (source == null || validChars == null)
            {
                return null;
            }

            string sourceInput = source.ToString();
            string output = "";

            try
            {
                foreach (char input in source)
                {
                    if (validChars.Contains(input))
                    {
                        output += input;
                    }
                }
                return new Java.Lang.String(output);
            }
            catch (Exception ex)
            {
                // The inserted text and the current field text are attached to the exception
                // before logging; the method then returns an empty string, so the insertion is
                // dropped.
                ex.Data.Add("input", sourceInput ?? "null");
                ex.Data.Add("dest", dest?.ToString() ?? "null");
                LANBEREX.Common.Mobile.Core.Logger.Error("Error filtering BorderlessEntry input", ex);
            }

            return new Java.Lang.String(string.Empty);

        }
    }
}
