/*
 * Who deactivated a basal program; Unknown is -1, so the zero default value means User.
 */
namespace LANBEREX.Docstore.Models
{
    public enum BasalProgramDeactivatedBy
    {
        Unknown = -1,
        User = 0,
        DeactivatingIDD = 1,
    }
}
