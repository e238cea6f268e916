using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces
{
    /// <summary>
    /// Takes the data classes that a provider collects; the client implements it.
    /// </summary>
    public interface IDataClassCollector
    {
        #region Methods

        void Collect(DataClass dataClass);

        #endregion
    }
}
