/*
 * Holds one glucose meter record and decodes it from the raw bytes of a measurement notification.
 * Parse reads a flags byte and then moves a read position through the fields the flags say are
 * present, so each optional field shifts the offset of the fields after it. The context is
 * attached later from a separate context record with the same sequence number. The helpers report
 * out-of-range readings and convert the stored value to mg/dL.
 */
using System;
using LANBEREX.BLE.Mobile.Core;
using Newtonsoft.Json;

namespace LANBEREX.BLE.Mobile.Devices.BGM
{
	public class BGMeasurement
	{
        /// <summary>
        /// Serves as the record's identity: the document orders and matches measurements and
        /// contexts by this number.
        /// </summary>
        [JsonProperty(PropertyName = "bgm.e.sequencenumber")]
		public UInt16 SequenceNumber;

		/* mg/dL to mmol/L: mg/dL = 0.0185 × mmol/L[10]
		 * mmol/L to mg/dL: mmol/L = 18.2 × mg/dL[10]
		 * 
		 * somewhat standard
		 * US Conventional Unit:  1 mg/dL glucose   concentration
		 * SI Unit:  mmol/L glucose   concentration
		 *
		 * This is an SFLOAT value
		 */
		[JsonProperty(PropertyName = "bgm.e.glucoseconcentration")]
		public double GlucoseConcentration;
        [JsonProperty(PropertyName = "bgm.e.glucoseconcentrationunit")]
        public GlucoseUnit GlucoseConcentrationUnit;

        [JsonProperty(PropertyName = "bgm.e.type")]
		public int Type;
        [JsonProperty(PropertyName = "bgm.e.samplelocation")]
		public int SampleLocation;

        [JsonProperty(PropertyName = "bgm.e.context")]
        public BGMeasurementContext Context;

        // Minute offset from base time
        [JsonProperty(PropertyName = "bgm.e.timeoffset")]
        public Int16 TimeOffset { get; protected set; } = 0;

        // Calced time
        [JsonProperty(PropertyName = "bgm.e.evttime")]
        public DateTime EventTime { get; protected set; } 

        [JsonProperty(PropertyName = "bgm.e.status")]
        public UInt16 Status { get; protected set; } = 0;

        /// <summary>
        /// Used by Parse, which fills the fields one by one.
        /// </summary>
        protected BGMeasurement()
        {

        }

		public BGMeasurement(
			UInt16 sequenceNumber, 
			DateTime eventTime)
		{
			SequenceNumber = sequenceNumber;
            EventTime = eventTime;
		} 

		/// <summary>
		/// Returns true only when the concentration is positive infinity.
		/// </summary>
		public bool IsTooHighForMeter()
		{
			if(Double.IsPositiveInfinity(GlucoseConcentration))
			{
				return true;
			}
			return false;
		}

		public bool IsTooLowForMeter()
		{
			if(Double.IsNegativeInfinity(GlucoseConcentration))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns null for infinite or NaN readings and for any unit other than the two handled.
		/// kg/L times 1,000,000 gives mg/L, and dividing by 10 gives mg/dL, so 0.0012 kg/L gives
		/// 120. mol/L times 1000 gives mmol/L, and times 18 gives mg/dL, so 0.0055 mol/L gives 99.
		/// </summary>
		public Double? GetConcentrationInMilligramsPerDeciliter()
		{
			if(Double.IsInfinity(GlucoseConcentration) ||
			   Double.IsNaN(GlucoseConcentration))
			{
				return null;
			}

            if (GlucoseConcentrationUnit == GlucoseUnit.UNIT_kgpl)
			{
                return GlucoseConcentration * 1000000 / 10;
			}
            else if(GlucoseConcentrationUnit == GlucoseUnit.UNIT_molpl)
			{
                return GlucoseConcentration * 1000 * 18;
			}

			return null;
		}

        public static BGMeasurement Parse(byte[] notificationData)
        {
            // Flags are the first byte
            int readPos = 0;
            // Flag bits: 0x1 means a time offset is present, 0x2 means the concentration with its
            // type and location byte is present, 0x4 selects mol/L instead of kg/L, and 0x8 means
            // a status field is present.
            var flags = notificationData[readPos++];

            bool hasTimeOffset = (flags & 0x1) > 0;
            bool measurementIndications = (flags & 0x2) > 0;
            GlucoseUnit glucoseUnit = ((flags & 0x4) > 0) ?
                GlucoseUnit.UNIT_molpl : GlucoseUnit.UNIT_kgpl;
            bool statusFieldIndications = (flags & 0x8) > 0;

            BGMeasurement measurement = new BGMeasurement();
            // The sequence number follows the flags at offset 1 and is read with BitConverter in
            // host byte order.
            measurement.SequenceNumber = BitConverter.ToUInt16(notificationData, readPos);
            readPos += sizeof(UInt16);

            // Always store event time in local time
            measurement.EventTime = BLEUtilities.ParseDateTimeFromBluetoothDateTime(notificationData, readPos, DateTimeKind.Local);
            // The base time is seven bytes. With flags 0x03, the time offset is at offsets 10 and
            // 11, the concentration at 12 and 13, and the type-location byte at 14, which leaves
            // readPos at 15.
            readPos += 7;

            if(hasTimeOffset)
            {
                measurement.TimeOffset = BitConverter.ToInt16(notificationData, readPos);

                // The offset is signed and in minutes, so it can move the event time backward.
                measurement.EventTime = measurement.EventTime.AddMinutes(measurement.TimeOffset);
                readPos += sizeof(Int16);
            }

            if(measurementIndications)
            {
                measurement.GlucoseConcentration = BLEUtilities.ReadSFLOAT(notificationData, readPos);
                measurement.GlucoseConcentrationUnit = glucoseUnit;
                // The type-location byte follows the two-byte SFLOAT.
                var types = notificationData[readPos + sizeof(UInt16)];

                // Low nibble is the type and high nibble is the sample location; for example, 0x12
                // gives type 2, location 1.
                measurement.Type = (types & 0x0F);
                measurement.SampleLocation = ((types & 0xF0) >> 4);

                readPos += sizeof(UInt16) + sizeof(byte);
            }
            
            // The status is read last; its offset depends on which earlier optional fields were
            // present.
            if(statusFieldIndications)
            {
                // Add to model
                measurement.Status = BitConverter.ToUInt16(notificationData, readPos);
                readPos += sizeof(UInt16);
            }


            // Bytes beyond the fields the flags describe are ignored. A buffer too short for those
            // fields throws when BitConverter or the array index reads past its end.
            return measurement;

        }
    }
}
