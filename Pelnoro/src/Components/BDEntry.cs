/*
 * An Entry subclass with no added behavior, giving views their own entry type.
 */
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class BDEntry : Entry
    {
        public BDEntry()
        {
        }
    }
}
