using System;
using System.IO;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Providers.BatteryReport;

namespace IXVEVO.TouchpointAnalyticsClient.Example
{
    /// <summary>
    /// Does the part of the client that loads the provider: hands it a folder, a provider state
    /// file and a collector, and calls CollectNewDataClasses once.
    /// </summary>
    public static class Program
    {
        #region Methods

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono Example.exe FOLDER");
                return 2;
            }

            log4net.Config.BasicConfigurator.Configure();
            var folder = Path.GetFullPath(args[0]);
            Directory.CreateDirectory(folder);
            var provider = new BatteryReportProvider { AdditionalDataFolder = folder };
            provider.CollectNewDataClasses(new ProviderStateFile(Path.Combine(folder, provider.Name + ".state.json")),
                new ConsoleDataClassCollector());
            return 0;
        }

        #endregion
    }
}
