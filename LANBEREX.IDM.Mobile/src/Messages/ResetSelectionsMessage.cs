/*
 * Empty class with no members, so an instance carries no data beyond its type.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class ResetSelectionsMessage
    {
    }
}
