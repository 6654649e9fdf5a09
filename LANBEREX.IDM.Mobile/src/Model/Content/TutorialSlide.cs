/*
 * A single slide described only by its image URL string.
 */
namespace LANBEREX.IDM.Mobile.Model.Content
{
    public class TutorialSlide
    {
        public TutorialSlide()
        {
        }

        public string ImageUrl { get; set; }
    }
}
