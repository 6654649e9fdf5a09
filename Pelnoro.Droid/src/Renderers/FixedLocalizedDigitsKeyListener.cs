using System.Globalization;
using System.Linq;
using Android.Text;
using Android.Text.Method;

namespace Pelnoro.Droid.Renderers
{
    /// <summary>
    /// Number key listener for a culture: the digits, the culture's decimal separator when the
    /// input is decimal, and its minus sign when the input is signed.
    /// </summary>
    public class FixedLocalizedDigitsKeyListener : NumberKeyListener
    {
        private readonly InputTypes _inputType;
        private readonly char[] _acceptedChars;

        private FixedLocalizedDigitsKeyListener(InputTypes inputType, char[] acceptedChars)
        {
            _inputType = inputType;
            _acceptedChars = acceptedChars;
        }

        public static NumberKeyListener Create(InputTypes inputTypes, CultureInfo culture)
        {
            var accepted = "0123456789";
            if ((inputTypes & InputTypes.NumberFlagDecimal) != 0)
            {
                accepted += culture.NumberFormat.NumberDecimalSeparator;
            }
            if ((inputTypes & InputTypes.NumberFlagSigned) != 0)
            {
                accepted += culture.NumberFormat.NegativeSign;
            }
            return new FixedLocalizedDigitsKeyListener(inputTypes, accepted.Distinct().ToArray());
        }

        public override InputTypes InputType => _inputType;

        protected override char[] GetAcceptedChars()
        {
            return _acceptedChars;
        }
    }
}
