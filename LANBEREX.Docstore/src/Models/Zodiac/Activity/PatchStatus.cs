/*
 * Patch lifecycle states, numbered 0 to 2 by declaration order.
 */
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    public enum PatchStatus
    {
        Activated,
        Deactivated,
        Discarded
    }
}
