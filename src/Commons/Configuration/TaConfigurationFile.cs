using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Configuration
{
    /// <summary>
    /// The client's JSON settings file, TaConfiguration.json next to this assembly. It is read at
    /// each call, so an edit takes effect at the next run.
    /// </summary>
    public class TaConfigurationFile
    {
        #region Constructors and Destructors

        private TaConfigurationFile()
        {
            this._path = Path.Combine(Path.GetDirectoryName(typeof(TaConfigurationFile).Assembly.Location),
                FILE_NAME);
        }

        #endregion

        #region Properties

        public static TaConfigurationFile Instance { get; } = new TaConfigurationFile();

        #endregion

        #region Methods

        /// <summary>
        /// The list at a dotted path, such as "providers.BatteryReport.tenants"; null when the file
        /// or the key is missing.
        /// </summary>
        public List<T> ReadList<T>(string key)
        {
            if (!File.Exists(this._path))
            {
                return null;
            }

            return JObject.Parse(File.ReadAllText(this._path)).SelectToken(key)?.ToObject<List<T>>();
        }

        #endregion

        #region Fields

        private const string FILE_NAME = "TaConfiguration.json";

        private readonly string _path;

        #endregion
    }
}
