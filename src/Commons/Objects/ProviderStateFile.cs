using System;
using System.IO;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// A file on disk that keeps the last collected data class as JSON between runs.
    /// </summary>
    public class ProviderStateFile
    {
        #region Constructors and Destructors

        public ProviderStateFile(string path)
        {
            this._path = path;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The data class kept in the file, read back as the given type; null when nothing is kept.
        /// </summary>
        public object Read(Type dataClassType)
        {
            return File.Exists(this._path)
                ? JsonConvert.DeserializeObject(File.ReadAllText(this._path), dataClassType)
                : null;
        }

        /// <summary>
        /// Keeps the data class in the file in place of the last one.
        /// </summary>
        public void Write(DataClass dataClass)
        {
            File.WriteAllText(this._path, JsonConvert.SerializeObject(dataClass));
        }

        #endregion

        #region Fields

        private readonly string _path;

        #endregion
    }
}
