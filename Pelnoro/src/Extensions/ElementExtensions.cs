using Xamarin.Forms;

namespace Pelnoro.Extensions
{
    public static class ElementExtensions
    {
        /// <summary>
        /// The first element below this one, the parts of its control template included, whose
        /// x:Name is name and that is a T; null when there is none.
        /// </summary>
        public static T FindElementByName<T>(this Element element, string name) where T : Element
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child.StyleId == name && child is T match)
                {
                    return match;
                }

                var found = child.FindElementByName<T>(name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
