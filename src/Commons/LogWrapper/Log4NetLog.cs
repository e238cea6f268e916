/*
 * Adapts a log4net logger to the providers' ILog by passing each message on unchanged at the same
 * level; LogManager.GetLogger builds one per type, so providers depend only on ILog.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// An <see cref="ILog"/> over a log4net logger.
    /// </summary>
    internal class Log4NetLog : ILog
    {
        #region Constructors and Destructors

        public Log4NetLog(log4net.ILog log)
        {
            this._log = log;
        }

        #endregion

        #region Methods

        public void Info(string message)
        {
            this._log.Info(message);
        }

        public void Error(string message)
        {
            this._log.Error(message);
        }

        #endregion

        #region Fields

        private readonly log4net.ILog _log;

        #endregion
    }
}
