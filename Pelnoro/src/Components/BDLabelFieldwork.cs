/*
 * A BDLabel whose font family is always resolved with FontFamilyType.Fieldwork.
 */
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class BDLabelFieldwork : BDLabel
    {
        public BDLabelFieldwork():base(FontFamilyType.Fieldwork)
        {
        }
    }
}
