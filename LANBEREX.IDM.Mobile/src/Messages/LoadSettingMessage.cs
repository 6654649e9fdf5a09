/*
 * Bundles Id, Title and MenuId strings with two flags, Setting and IsAppVersion, all as plain
 * settable properties.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class LoadSettingMessage
    {
        public string Id { get; set; }

        public bool Setting { get; set; }

        public string Title { get; set; }

        public string MenuId { get; set; }

        public bool IsAppVersion { get; set; }
    }
}
