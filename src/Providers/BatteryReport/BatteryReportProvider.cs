/*
 * Provider that builds a fresh extractor on each collection, with its static logger, itself as the
 * event log and its AdditionalDataFolder. It passes the snapshot to CollectIfNew only when
 * extraction reports success, and any exception is logged and swallowed.
 */
using System;
using IXVEVO.TouchpointAnalyticsClient.Commons;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.BatteryReport;

namespace IXVEVO.TouchpointAnalyticsClient.Providers.BatteryReport
{
    public class BatteryReportProvider : Provider, IDeviceOperatingSystem
    {
        #region Methods

        private static readonly ILog LOG = LogManager.GetLogger(typeof(BatteryReportProvider));

        #region Overrides of Provider

        public override void CollectNewDataClasses(ProviderStateFile providerStateFile,
            IDataClassCollector dataClassColector)
        {
            try
            {
                BatteryReportDataClass response;
                var batteryReportDataExtractorViaCmd = new
                    BatteryReportDataExtractorViaCmd(LOG,
                        this,
                        AdditionalDataFolder);

                // A false result drops the snapshot even if it was partly filled.
                if (GetBatteryReportData(batteryReportDataExtractorViaCmd, out response))
                {
                    this.CollectIfNew(response, providerStateFile, dataClassColector);
                }
            }
            catch (Exception ex)
            {
                LOG?.Error("Battery CollectNewDataClasses() has thrown an exception." + ex.Message);
                LogWindowsEventError("Battery CollectNewDataClasses() method throws an exception." + ex.Message, WindowsEventCodes.BatteryOtherException);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace how the extractor is called.
        /// </summary>
        public virtual bool GetBatteryReportData(IBatteryReportDataExtractor instance, out BatteryReportDataClass batteryReportDataclass)
        {
            return instance.ExtractBatteryData(out batteryReportDataclass);
        }
        #endregion
        public override Type DataClassType { get { return typeof (BatteryReportDataClass); } }

        public override string Name { get { return "BatteryReport"; } }

        /// <summary>
        /// BatteryReportGenericException is the provider's default error code.
        /// </summary>
        public override WindowsEventCodes DefaultErrorCode => WindowsEventCodes.BatteryReportGenericException;

        #endregion
    }
}
