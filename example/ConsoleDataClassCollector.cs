/*
 * Writes each collected data class to standard output as one line: the key from its
 * DataClassKeyAttribute, a space, then the object serialized to JSON by Json.NET.
 */
using System;
using System.Reflection;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.Example
{
    /// <summary>
    /// Prints each collected data class's key and its JSON.
    /// </summary>
    public class ConsoleDataClassCollector : IDataClassCollector
    {
        #region Methods

        public void Collect(DataClass dataClass)
        {
            // A class without the attribute gives a null key, which concatenation turns into an
            // empty string, so the line then starts with a space.
            var key = dataClass.GetType().GetCustomAttribute<DataClassKeyAttribute>()?.Key;
            Console.WriteLine(key + " " + JsonConvert.SerializeObject(dataClass));
        }

        #endregion
    }
}
