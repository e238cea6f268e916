using Microsoft.Win32;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Wrapper
{
    /// <summary>
    /// Reads the registry in its 64-bit view, whatever the bitness of the process.
    /// </summary>
    public static class RegistryUtils
    {
        #region Methods

        /// <summary>
        /// The value as T; default(T) when the key or the value is missing.
        /// </summary>
        public static T ReadValue<T>(RegistryHive hive, string path, string name)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
            using (var key = baseKey.OpenSubKey(path))
            {
                var value = key?.GetValue(name);
                return value == null ? default(T) : (T)value;
            }
        }

        #endregion
    }
}
