/*
 * Lets the provider get a battery snapshot plus a success flag from any extractor.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Providers.BatteryReport
{
    using IXVEVO.TouchpointAnalyticsClient.DataClasses.BatteryReport;
    public interface IBatteryReportDataExtractor
    {
        #region Methods

        bool ExtractBatteryData(out BatteryReportDataClass dataclasses);

        #endregion
    }
}
