using System;
using System.Diagnostics;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// Base of the providers that the client loads. The client sets AdditionalDataFolder, then
    /// calls CollectNewDataClasses with the provider's state file and its collector.
    /// </summary>
    public abstract class Provider : IEventLog
    {
        #region Properties

        public abstract string Name { get; }

        /// <summary>The type of the data classes that the provider collects.</summary>
        public abstract Type DataClassType { get; }

        public abstract WindowsEventCodes DefaultErrorCode { get; }

        /// <summary>A folder of the provider's own for the files it works with.</summary>
        public string AdditionalDataFolder { get; set; }

        #endregion

        #region Methods

        public abstract void CollectNewDataClasses(ProviderStateFile providerStateFile,
            IDataClassCollector dataClassCollector);

        /// <summary>
        /// Hands the data class to the collector only when it is not equal to the last one kept in
        /// the provider state file, and then keeps it there.
        /// </summary>
        protected void CollectIfNew(DataClass dataClass, ProviderStateFile providerStateFile,
            IDataClassCollector dataClassCollector)
        {
            if (dataClass.Equals(providerStateFile.Read(this.DataClassType)))
            {
                LOG?.Info(this.Name + ": the data class has not changed since the last run, nothing is collected.");
                return;
            }

            dataClassCollector.Collect(dataClass);
            providerStateFile.Write(dataClass);
        }

        public void LogWindowsEventInformation(string message, WindowsEventCodes eventCode)
        {
            EventLog.WriteEntry(EVENT_SOURCE, message, EventLogEntryType.Information, (int)eventCode);
        }

        public void LogWindowsEventError(string message, WindowsEventCodes eventCode)
        {
            EventLog.WriteEntry(EVENT_SOURCE, message, EventLogEntryType.Error, (int)eventCode);
        }

        #endregion

        #region Fields

        /// <summary>The event source that the client's events are written under.</summary>
        private const string EVENT_SOURCE = "TouchpointAnalyticsClient";

        private static readonly ILog LOG = LogManager.GetLogger(typeof(Provider));

        #endregion
    }
}
