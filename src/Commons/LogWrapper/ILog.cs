namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// The log that providers write to.
    /// </summary>
    public interface ILog
    {
        #region Methods

        void Info(string message);

        void Error(string message);

        #endregion
    }
}
