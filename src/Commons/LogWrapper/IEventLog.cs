namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// Writes to the Windows event log, the code as the event id.
    /// </summary>
    public interface IEventLog
    {
        #region Methods

        void LogWindowsEventInformation(string message, WindowsEventCodes eventCode);

        void LogWindowsEventError(string message, WindowsEventCodes eventCode);

        #endregion
    }
}
