using IXVEVO.TouchpointAnalyticsClient.Commons.NativePackage;

namespace TouchpointAnalyticsClientCommons.Code.TouchpointAnalyticsClient.Commons.Utils
{
    public static class PowerOptimizationUtils
    {
        #region Properties

        /// <summary>
        /// Whether the device has a battery, as Windows' power capabilities say; false when they
        /// can't be read.
        /// </summary>
        public static bool IsDeviceWithBattery
        {
            get
            {
                SystemPowerCapabilities capabilities;
                return NativePowerDiagHelper.GetPowerCapabilities(out capabilities) == 0 &&
                       capabilities.SystemBatteriesPresent != 0;
            }
        }

        #endregion
    }
}
