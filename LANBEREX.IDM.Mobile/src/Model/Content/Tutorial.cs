/*
 * Holds an ordered list of slides, which stays null until assigned.
 */
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Model.Content
{
    public class Tutorial
    {
        public Tutorial()
        {
        }

        public List<TutorialSlide> TutorialSlides { get; set; }
    }
}
