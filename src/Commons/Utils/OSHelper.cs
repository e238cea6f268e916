using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Wrapper;
using Microsoft.Win32;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Utils
{
    public static class OSHelper
    {
        #region Methods

        /// <summary>
        /// True on Windows 10 or higher: Windows writes CurrentMajorVersionNumber from Windows 10
        /// on, while Environment.OSVersion misreports the version to programs without a manifest.
        /// </summary>
        public static bool GetOsWindows10OrHigher(this IDeviceOperatingSystem deviceOperatingSystem, ILog log)
        {
            var majorVersion = RegistryUtils.ReadValue<int>(RegistryHive.LocalMachine,
                @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber");
            log?.Info("CurrentMajorVersionNumber :: " + majorVersion);
            return majorVersion >= 10;
        }

        #endregion
    }
}
