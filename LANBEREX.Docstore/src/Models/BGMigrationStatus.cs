/*
 * Migration progress: Default is 0, then InProgress is 1 and Done is 2 by declaration order.
 */
namespace LANBEREX.Docstore.Models
{
    public enum BGMigrationStatus
    {
        Default = 0,
        InProgress,
        Done
    }
}
