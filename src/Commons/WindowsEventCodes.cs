namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    /// <summary>
    /// Event ids of the Windows events that the providers write.
    /// </summary>
    public enum WindowsEventCodes
    {
        TenantNotEnrolled = 1001,
        OSVersionUnsupported = 1002,
        BatteryReportGenericException = 7690,
        BatteryOtherException = 7691,
        BatteryXMLParseGenericException = 7692,
        PowerOptimizationGetBatteryReportTimeout = 7693
    }
}
