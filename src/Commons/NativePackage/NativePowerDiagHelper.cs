/*
 * Two extension methods read Windows power information from powrprof.dll. One reads
 * SYSTEM_POWER_CAPABILITIES through GetPowerCapabilities and folds the sleep-state flags into a
 * bit set. The other gets the active scheme GUID, then reads its friendly name in two calls: the
 * first gets the size, the second fills the buffer. Both report failure through the optional log
 * and a false return instead of throwing. GetPowerCapabilities is also what
 * PowerOptimizationUtils.IsDeviceWithBattery calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.NativePackage
{
    /// <summary>
    /// Asks Windows' power management, through powrprof.dll, for the sleep states and the active
    /// power scheme.
    /// </summary>
    public static class NativePowerDiagHelper
    {
        #region Methods

        /// <summary>
        /// The supported sleep states as a bit set: 1 S1, 2 S2, 4 S3, 8 S4 (hibernate), 16 S0
        /// low-power idle. False when the call fails or throws.
        /// </summary>
        public static bool GetAvailableSleepStates(this INativeHelper nativeHelper, ILog log, out int sleepStates)
        {
            // Set before the try because an out parameter must be assigned on every return path,
            // the catch included.
            sleepStates = 0;
            try
            {
                SystemPowerCapabilities capabilities;
                var status = GetPowerCapabilities(out capabilities);
                if (status != 0)
                {
                    // A non-zero NTSTATUS is logged as eight hex digits.
                    log?.Error("CallNtPowerInformation(SystemPowerCapabilities) has failed with 0x" + status.ToString("X8"));
                    return false;
                }

                // For example, with only S3 and S4 supported the result is 4 | 8 = 12; each false
                // flag adds 0.
                sleepStates = (capabilities.SystemS1 != 0 ? 1 : 0) | (capabilities.SystemS2 != 0 ? 2 : 0) |
                              (capabilities.SystemS3 != 0 ? 4 : 0) | (capabilities.SystemS4 != 0 ? 8 : 0) |
                              (capabilities.AoAc != 0 ? 16 : 0);
                return true;
            }
            catch (Exception ex)
            {
                log?.Error("Could not read the sleep states. " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The friendly name of the active power scheme. False when a call fails or throws.
        /// </summary>
        public static bool GetActivePowerSchemeName(this INativeHelper nativeHelper, ILog log, out string powerSchemeName)
        {
            powerSchemeName = null;
            // Zero until the API sets it, so the finally block frees only a pointer that
            // powrprof.dll really returned.
            var activeSchemeGuid = IntPtr.Zero;
            try
            {
                var error = PowerGetActiveScheme(IntPtr.Zero, out activeSchemeGuid);
                uint bufferSize = 0;
                if (error == 0)
                {
                    // With a null buffer and a size of 0, this call only writes the required byte
                    // count into bufferSize.
                    error = PowerReadFriendlyName(IntPtr.Zero, activeSchemeGuid, IntPtr.Zero, IntPtr.Zero, null, ref bufferSize);
                }

                // If an earlier call failed, bufferSize is still 0, so the array is empty and the
                // error check below returns false.
                var buffer = new byte[bufferSize];
                if (error == 0)
                {
                    error = PowerReadFriendlyName(IntPtr.Zero, activeSchemeGuid, IntPtr.Zero, IntPtr.Zero, buffer, ref bufferSize);
                }

                if (error != 0)
                {
                    log?.Error("Could not read the active power scheme, error " + error);
                    return false;
                }

                // The name is UTF-16 with a terminating null. For example, "Balanced" comes back
                // as 18 bytes, which decode to "Balanced\0", and the trim then drops the null.
                powerSchemeName = Encoding.Unicode.GetString(buffer, 0, (int)bufferSize).TrimEnd('\0');
                return true;
            }
            catch (Exception ex)
            {
                log?.Error("Could not read the active power scheme. " + ex.Message);
                return false;
            }
            finally
            {
                // powrprof.dll allocates the GUID with LocalAlloc, which FreeHGlobal frees.
                if (activeSchemeGuid != IntPtr.Zero)
                {
                    // Runs on success, on failure and after an exception, so the GUID is released
                    // on every path.
                    Marshal.FreeHGlobal(activeSchemeGuid);
                }
            }
        }

        /// <summary>
        /// CallNtPowerInformation(SystemPowerCapabilities); 0 on success, else the NTSTATUS.
        /// </summary>
        internal static uint GetPowerCapabilities(out SystemPowerCapabilities capabilities)
        {
            // The output length must equal the native struct size, so the fields of
            // SystemPowerCapabilities must follow the native layout exactly.
            return CallNtPowerInformation(SYSTEM_POWER_CAPABILITIES_LEVEL, IntPtr.Zero, 0, out capabilities,
                Marshal.SizeOf(typeof(SystemPowerCapabilities)));
        }

        /// <summary>
        /// Each import returns a status, where 0 means success; this one returns an NTSTATUS and
        /// the other two return Win32 error codes.
        /// </summary>
        [DllImport("powrprof.dll")]
        private static extern uint CallNtPowerInformation(int informationLevel, IntPtr inputBuffer,
            int inputBufferLength, out SystemPowerCapabilities outputBuffer, int outputBufferLength);

        [DllImport("powrprof.dll")]
        private static extern uint PowerGetActiveScheme(IntPtr userRootPowerKey, out IntPtr activePolicyGuid);

        /// <summary>
        /// The buffer is marked [Out] so that the bytes written by the native side are copied back
        /// into the managed array.
        /// </summary>
        [DllImport("powrprof.dll")]
        private static extern uint PowerReadFriendlyName(IntPtr rootPowerKey, IntPtr schemeGuid,
            IntPtr subGroupOfPowerSettingsGuid, IntPtr powerSettingGuid, [Out] byte[] buffer, ref uint bufferSize);

        #endregion

        #region Fields

        /// <summary>POWER_INFORMATION_LEVEL SystemPowerCapabilities.</summary>
        private const int SYSTEM_POWER_CAPABILITIES_LEVEL = 4;

        #endregion
    }
}
