/*
 * Carries a MigrationStatusType, a double progress percentage and an IsFhiMigrationInProgess flag,
 * all as settable properties.
 */
using LANBEREX.IDM.Mobile.Enums;

namespace LANBEREX.IDM.Mobile.Messages
{
    public class MigrationMessage
    {
        public MigrationStatusType Status { get; set; }

        public double MigrationStatusInPercentage { get; set; }

        public bool IsFhiMigrationInProgess { get; set; }
    }
}
