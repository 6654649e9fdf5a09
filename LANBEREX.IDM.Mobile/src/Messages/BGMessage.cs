/*
 * Pairs a background status with a migration progress percentage in one message.
 */
using LANBEREX.IDM.Mobile.Enums;

namespace LANBEREX.IDM.Mobile.Messages
{
    public class BGMessage
    {
        public BGStatusType BGStatus { get; set; }
        public double MigrationStatusInPercentage { get; set; }
    }
}
