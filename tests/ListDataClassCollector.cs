using System.Collections.Generic;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;

namespace IXVEVO.TouchpointAnalyticsClient.Tests
{
    /// <summary>
    /// Keeps what the provider collects, as the client would take it.
    /// </summary>
    public class ListDataClassCollector : IDataClassCollector
    {
        public List<DataClass> Collected { get; } = new List<DataClass>();

        public void Collect(DataClass dataClass)
        {
            this.Collected.Add(dataClass);
        }
    }
}
