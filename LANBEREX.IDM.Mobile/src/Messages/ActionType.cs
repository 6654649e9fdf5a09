/*
 * Two-value message action flag: add or remove.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public enum ActionType
    {
        ADD, REMOVE
    }
}
