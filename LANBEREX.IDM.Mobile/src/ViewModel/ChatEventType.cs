/*
 * Kinds of chat change: a full refresh, or one message added, replaced or removed.
 */
namespace LANBEREX.IDM.Mobile.ViewModel
{
    public enum ChatEventType
    {
        ConversationRefreshed,
        MessageAdded,
        MessageReplaced,
        MessageRemoved
    }
}
