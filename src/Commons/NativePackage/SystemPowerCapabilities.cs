/*
 * Mirrors the native struct field by field in sequential layout. The field order and the fixed
 * array sizes decide the marshalled size that GetPowerCapabilities passes, so adding, removing or
 * reordering a field breaks the call. The shown code reads only SystemS1 to SystemS4, AoAc and
 * SystemBatteriesPresent.
 */
using System.Runtime.InteropServices;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.NativePackage
{
    /// <summary>
    /// Windows' SYSTEM_POWER_CAPABILITIES, as CallNtPowerInformation(SystemPowerCapabilities)
    /// fills it. Each BOOLEAN is a byte, non-zero for true.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SystemPowerCapabilities
    {
        public byte PowerButtonPresent;
        public byte SleepButtonPresent;
        public byte LidPresent;
        public byte SystemS1;
        public byte SystemS2;
        public byte SystemS3;
        public byte SystemS4;
        public byte SystemS5;
        public byte HiberFilePresent;
        public byte FullWake;
        public byte VideoDimPresent;
        public byte ApmPresent;
        public byte UpsPresent;
        public byte ThermalControl;
        public byte ProcessorThrottle;
        public byte ProcessorMinThrottle;
        public byte ProcessorMaxThrottle;
        public byte FastSystemS4;
        public byte Hiberboot;
        public byte WakeAlarmPresent;
        public byte AoAc;
        public byte DiskSpinDown;
        public byte HiberFileType;
        public byte AoAcConnectivitySupported;
        /// <summary>
        /// These six spare bytes keep the fields that follow at their native offsets; ByValArray
        /// needs SizeConst to give the array a fixed inline size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Spare3;
        public byte SystemBatteriesPresent;
        public byte BatteriesAreShortTerm;
        /// <summary>Three BATTERY_REPORTING_SCALEs, each a Granularity and a Capacity.</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] BatteryScale;
        /// <summary>
        /// The wake fields are native enums and are marshalled as 4-byte ints.
        /// </summary>
        public int AcOnLineWake;
        public int SoftLidWake;
        public int RtcWake;
        public int MinDeviceWakeState;
        public int DefaultLowLatencyWake;
    }
}
