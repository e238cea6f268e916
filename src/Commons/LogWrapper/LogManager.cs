using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// Hands out logs that write through log4net, as the host has configured it.
    /// </summary>
    public static class LogManager
    {
        #region Methods

        public static ILog GetLogger(Type type)
        {
            return new Log4NetLog(log4net.LogManager.GetLogger(type));
        }

        #endregion
    }
}
