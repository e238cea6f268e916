using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// One collected result of a provider, handed to the client as JSON.
    /// </summary>
    public abstract class DataClass
    {
        #region Properties

        /// <summary>The version of the data class's layout.</summary>
        public abstract string ClassVersion { get; }

        /// <summary>When the data was read.</summary>
        public abstract DateTime DateTime { get; set; }

        #endregion
    }
}
