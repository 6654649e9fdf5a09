/*
 * Carries a free-form Type string and exposes one named static string, INIT_CHAT_TUTORIAL.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class ChatControlMessage
    {
        public static readonly string INIT_CHAT_TUTORIAL = "InitChatTutorial";

        public string Type { get; set; }
    }
}
