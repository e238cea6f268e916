using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes
{
    /// <summary>
    /// The key under which the client files the data class's payload.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class DataClassKeyAttribute : Attribute
    {
        #region Constructors and Destructors

        public DataClassKeyAttribute(string key)
        {
            this.Key = key;
        }

        #endregion

        #region Properties

        public string Key { get; }

        #endregion
    }
}
