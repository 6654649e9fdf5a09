/*
 * Decodes the optional context that a glucose meter sends for one stored record and holds the
 * decoded values. Parse reads a flags byte, then the sequence number, then each field whose flag
 * bit is set, moving one read position forward in a fixed order. BGMDeviceDocument later attaches
 * the context to the measurement with the same sequence number. Any field whose flag is clear
 * keeps its default of zero.
 */
using Newtonsoft.Json;
using System;
using LANBEREX.BLE.Mobile.Core;

namespace LANBEREX.BLE.Mobile.Devices.BGM
{
    public class BGMeasurementContext
    {
        protected BGMeasurementContext() { }

        public BGMeasurementContext(UInt16 sequenceNumber)
        {
            SequenceNumber = sequenceNumber;
        }

        /// <summary>
        /// AddEventContext keys its buffer on this value and keeps only the first context for a
        /// given number, so it must match the measurement's SequenceNumber for the two to be
        /// paired.
        /// </summary>
        [JsonProperty(PropertyName = "bgm.e.sequencenumber")]
        public UInt16 SequenceNumber;

        [JsonProperty(PropertyName = "bgm.ec.carbohydrateid")]
        public int CarbohydrateId { get; protected set; } = 0;
        [JsonProperty(PropertyName = "bgm.ec.carbohydrateunitskg")]
        public Double CarbohydrateUnitskg { get; protected set; } = 0;
        [JsonProperty(PropertyName = "bgm.ec.meal")]
        public int Meal { get; protected set; } = 0;
        [JsonProperty(PropertyName = "bgm.ec.tester")]
        public int Tester { get; protected set; } = 0;
        [JsonProperty(PropertyName = "bgm.ec.health")]
        public int Health { get; protected set; } = 0;
        [JsonProperty(PropertyName = "bgm.ec.exerciseduration")]
        public int ExerciseDuration { get; protected set; } = 0;
        [JsonProperty(PropertyName = "bgm.ec.exerciseintensity")]
        public int ExerciseIntensity { get; protected set; } = 0;
        [JsonProperty(PropertyName = "bgm.ec.medicationid")]
        public int MedicationId { get; protected set; } = 0;
        [JsonProperty(PropertyName = "bgm.ec.medicationquantity")]
        public Double MedicationQuantity { get; protected set; } = 0;
        /// <summary>
        /// Holds 0 or 1, taken from flag bit 5.
        /// </summary>
        [JsonProperty(PropertyName = "bgm.ec.medicationunit")]
        public Int32 MedicationUnit { get; protected set; } = 0;
        [JsonProperty(PropertyName = "bgm.ec.hba1c")]
        public Double HbA1c { get; protected set; } = 0;

        /// <summary>
        /// Optional fields follow in fixed flag order, so a skipped field must not advance readPos.
        /// A buffer shorter than the flags claim throws.
        /// </summary>
        public static BGMeasurementContext Parse(byte[] notificationData)
        {
            int readPos = 0;

            // For example, flags 0x06 mark meal and tester/health. The sequence number takes bytes
            // 1–2, meal is byte 3 and tester/health is byte 4, leaving readPos at 5.
            var flags = notificationData[readPos];
            readPos++;

            var carbInPresent = ((0x01 & flags) == 0) ? false : true;
            var mealPresent = ((0x02 & flags) == 0) ? false : true;
            var testHealthPresent = ((0x04 & flags) == 0) ? false : true;
            var exercisePresent = ((0x08 & flags) == 0) ? false : true;
            var medicationPresent = ((0x10 & flags) == 0) ? false : true;
            // Bit 5 selects the medication unit and does not indicate a field. It is stored only
            // when medication is present.
            var medicationUnit = ((0x20 & flags) == 0) ? 0 : 1;
            var hba1cPresent = ((0x40 & flags) == 0) ? false : true;
            // Bit 7 (0x80) marks the extended-flags byte.
            var extendedFlagsPresent = (flags & (0x1 << 7)) > 0 ? true : false;

            // BitConverter follows host byte order, so on little-endian hosts bytes 0x05 0x00 give
            // 5.
            var sequence = BitConverter.ToUInt16(notificationData, readPos);
            readPos += sizeof(UInt16);

            BGMeasurementContext context = new BGMeasurementContext(sequence);

            if (extendedFlagsPresent)
            {
                // The extended-flags byte is skipped without being interpreted.
                readPos += 1;
            }

            // This field is 3 bytes: a 1-byte ID and a 2-byte SFLOAT amount. With no extended
            // flags, readPos moves from 3 to 6.
            if (carbInPresent)
            {
                context.CarbohydrateId = notificationData[readPos];
                context.CarbohydrateUnitskg = BLEUtilities.ReadSFLOAT(notificationData, readPos + 1);
                readPos += 1 + sizeof(UInt16);
            }

            if (mealPresent)
            {
                context.Meal = notificationData[readPos];
                readPos += 1;
            }

            if (testHealthPresent)
            {
                var tester = notificationData[readPos];
                // Low nibble is the tester and high nibble is health; for example, 0x21 gives
                // tester 1, health 2.
                context.Tester = 0x0F & tester;
                context.Health = ((0xF0 & tester) >> 4);


                readPos += 1;
            }

            if (exercisePresent)
            {
                // A little-endian 16-bit duration followed by a 1-byte intensity.
                context.ExerciseDuration = BitConverter.ToUInt16(notificationData, readPos);
                context.ExerciseIntensity = notificationData[readPos + sizeof(UInt16)];
                readPos += sizeof(UInt16) + 1;
            }

            if (medicationPresent)
            {
                context.MedicationId = notificationData[readPos];
                // Medication uses the same layout as carbohydrate: a 1-byte ID, then a 2-byte
                // SFLOAT starting at the next byte.
                context.MedicationQuantity = BLEUtilities.ReadSFLOAT(notificationData, readPos + 1);
                context.MedicationUnit = medicationUnit;

                readPos += 1 + sizeof(UInt16);

            }

            // HbA1c is the last field in flag order, so readPos is not advanced after it.
            if (hba1cPresent)
            {
                context.HbA1c = BLEUtilities.ReadSFLOAT(notificationData, readPos);
            }

            return context;
        }
    }
}
