/*
 * Plain data holder with only settable auto-properties and one enum; it runs no logic, so each
 * value is whatever the code that fills it assigns.
 */
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models
{
    public class EnvironmentDetails
    {
        /// <summary>
        /// Unknown is the last member, not the first, so it is not the default value of this enum.
        /// </summary>
        public enum EnvironmentPlatform {iOS, Android, Test, Unknown}

        /// <summary>
        /// Unless assigned, this reads as iOS, because that is the enum's zero value.
        /// </summary>
        public EnvironmentPlatform Platform { get; set; }

        public string AppName { get; set; }

        public string AppVersion { get; set; }

        public string DeviceId { get; set; }

        public string Carrier { get; set; }

        public string HardwareVersion { get; set; }

        public string ScreenOrientation { get; set; }

        public string DeviceManufacturer { get; set; }

        public string Model { get; set; }

        public int ProcessorCount { get; set; }

        public string OSVersion { get; set; }

        public double WindowBoundsWidth { get; set; }

        public double WindowBoundsHeight { get; set; }

        public string Cpu { get; set; }

        public string Architecture { get; set; }

        public ulong TotalVirtualMemory { get; set; }

        public ulong AvailableVirtualMemory { get; set; }

        /// <summary>
        /// Null until assigned; no list is created here.
        /// </summary>
        public List<double> DiskSpaceFree { get; set; }

        public ulong TotalPhysicalMemory { get; set; }

        public ulong AvailablePhysicalMemory { get; set; }

        public double UtcOffset { get; set; }

        public string Locale { get; set; }

    }
}
