using System;
using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    /// <summary>
    /// Decodes the 16-bit mask that tells which IDD status values changed since they were last
    /// read.
    /// </summary>
    public class IddStatusFlagsChanged
    {
        public UInt16 Config { get; private set; }
        public List<(IddStatusStateChangedBitPos, bool)> FlagList { get; private set; }
        public byte[] RawBytes { get; set; }

        /// <summary>
        /// Create a new object of IddStatusFlagsChanged with the provided state value.
        /// </summary>
        /// <param name="flags"></param>
        public IddStatusFlagsChanged(UInt16 flags)
        {
            Config = flags;
            FlagList = GetStatusChangedFlagsList(Config);
            RawBytes = BitConverter.GetBytes(Config);
        }

        /// <summary>
        /// Creates a new object of IddStatusFlagsChanged instantiating the properties based on the data value provided.
        /// </summary>
        public IddStatusFlagsChanged(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data argument cannot be null");

            RawBytes = data;
            // Any length other than two leaves Config at 0 and FlagList null, so GetFlagSetList
            // then throws on the null list.
            if (data.Length == 2)
            {
                Config = BitConverter.ToUInt16(data, 0);
                FlagList = GetStatusChangedFlagsList(Config);
            }
        }

        /// <summary>
        /// Each property tests one bit of the mask, e.g. Config 0x0021 sets therapy control state
        /// and active basal rate.
        /// </summary>
        public bool IsTherapyControlStateChangedSet => (Config & 0x0001) > 0;
        public bool IsOperationalStateChangedSet => (Config & 0x0002) > 0;
        public bool IsReservoirStatusChangedSet => (Config & 0x0004) > 0;
        public bool IsAnnunciationStatusChangedSet => (Config & 0x0008) > 0;
        public bool IsTotalDailyInsulinStatusChangedSet => (Config & 0x0010) > 0;
        public bool IsActiveBasalRateStatusChangedSet => (Config & 0x0020) > 0;
        public bool IsActiveBolusStatusChangedSet => (Config & 0x0040) > 0;
        public bool IsHistoryEventRecordedSet => (Config & 0x0080) > 0;

        /// <summary>
        /// Returns only the names whose bit is set, in ascending bit order, e.g. 0x0005 gives
        /// therapy control state then reservoir status.
        /// </summary>
        public List<IddStatusStateChangedBitPos> GetFlagSetList
        {
            get
            {
                List<IddStatusStateChangedBitPos> setFlagList = new List<IddStatusStateChangedBitPos>();

                foreach (var flag in FlagList)
                {
                    BleLogger.Debug($"Flag: {flag.Item1}:{flag.Item2}");

                    if (flag.Item2 == true)
                    {
                        setFlagList.Add(flag.Item1);
                    }
                }

                return setFlagList;
            }
        }


        /*
         *  26.10. IDD Status Flags Field bit value descriptions
         *  Value     Description
         *  0         Therapy control state bit not set (V1.0.1)
         *  1         Therapy control state bit set (V1.0.1)
         *  2         Operational state bit not set (V1.0.1)
         *  3         Operational state bit set (V1.0.1)
         *  4         Reservoir status bit not set (V1.0.1)
         *  5         Reservoir status bit set (V1.0.1)
         *  6         Annunciation status bit not set (V1.0.1)
         *  7         Annunciation status bit set (V1.0.1)
         *  8         Total daily insulin status bit not set (V1.0.1)
         *  9         Total daily insulin status bit set (V1.0.1)
         *  10        Active basal delivery status bit not set (V1.0.1)
         *  11        Active basal delivery status bit set (V1.0.1)
         *  12        Active bolus delivery status bit not set (V1.0.1)
         *  13        Active bolus delivery status bit set (V1.0.1)
         *  14        History record not set (V1.0.1)
         *  15        History record bit set (V1.0.1)
         */

        /**
         * reference
         * https://stackoverflow.com/questions/17586/c-sharp-check-if-bit-is-set-in-a-bitmask-enum
         * func uses bitmask with bit OR decompressed into a bool type
         */
        private List<(IddStatusStateChangedBitPos, bool)> GetStatusChangedFlagsList(int flags)
        {
            int flagValue;
            List<(IddStatusStateChangedBitPos, bool)> FlagList = new List<(IddStatusStateChangedBitPos, bool)>();

            flagValue = 1 << 0;
            FlagList.Add((IddStatusStateChangedBitPos.TherapyControlStateChanged, ((flags & flagValue) > 0)));

            flagValue = 1 << 1;
            FlagList.Add((IddStatusStateChangedBitPos.OperationalStateChanged, ((flags & flagValue) > 0)));

            flagValue = 1 << 2;
            FlagList.Add((IddStatusStateChangedBitPos.ReservoirStatusChanged, ((flags & flagValue) > 0)));

            flagValue = 1 << 3;
            FlagList.Add((IddStatusStateChangedBitPos.AnnunciationStatusChanged, ((flags & flagValue) > 0)));

            flagValue = 1 << 4;
            FlagList.Add((IddStatusStateChangedBitPos.TotalDailyInsulinStatusChanged, ((flags & flagValue) > 0)));

            flagValue = 1 << 5;
            FlagList.Add((IddStatusStateChangedBitPos.ActiveBasalRateStatusChanged, ((flags & flagValue) > 0)));

            flagValue = 1 << 6;
            FlagList.Add((IddStatusStateChangedBitPos.ActiveBolusStatusChanged, ((flags & flagValue) > 0)));

            flagValue = 1 << 7;
            FlagList.Add((IddStatusStateChangedBitPos.HistoryEventRecorded, ((flags & flagValue) > 0)));

            foreach (var flag in FlagList)
            {
                BleLogger.Debug($"Flag: {flag.Item1}:{flag.Item2}");
            }

            return FlagList;
        }
    }
}
