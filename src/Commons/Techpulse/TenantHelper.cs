using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Wrapper;
using Microsoft.Win32;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Techpulse
{
    public static class TenantHelper
    {
        #region Methods

        /// <summary>
        /// The id of the tenant that the device is enrolled in, as the client keeps it in the
        /// registry; null when it is missing.
        /// </summary>
        public static string GetTenantID(this ITechpulseData techpulseData, ILog log, IEventLog eventLog)
        {
            var tenantId = RegistryUtils.ReadValue<string>(RegistryHive.LocalMachine, TENANT_KEY, "TenantID");
            if (tenantId == null)
            {
                log?.Error("The device's tenant id is missing from " + TENANT_KEY + ".");
                eventLog?.LogWindowsEventError("The device's tenant id is missing. ", WindowsEventCodes.TenantNotEnrolled);
            }
            return tenantId;
        }

        #endregion

        #region Fields

        private const string TENANT_KEY = @"SOFTWARE\IXVEVO\TouchpointAnalyticsClient";

        #endregion
    }
}
