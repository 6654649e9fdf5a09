/*
 * Pairs a Title with a Content string, both null by default.
 */
namespace LANBEREX.IDM.Mobile.Model.Content
{
    public class SettingContent
    {
        public string Title { get; set; }
        public string Content { get; set; }
    }
}
