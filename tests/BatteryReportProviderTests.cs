/*
 * Runs BatteryReportProvider through CollectNewDataClasses as the client does. Each test gets its
 * own folder for the state file, the report and the event log, and a list collector that keeps
 * every data class handed to it. The static constructor points Mono's registry at a folder under
 * the output directory and puts the stubs folder first on PATH. The instance constructor then
 * resets every environment variable and registry value the tests change, so no edit carries over
 * to the next test. Parallel runs are disabled because the environment, the registry and the
 * configuration file are shared by the whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.BatteryReport;
using IXVEVO.TouchpointAnalyticsClient.Providers.BatteryReport;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.TouchpointAnalyticsClient.Tests
{
    /// <summary>
    /// Runs the provider as the client does, against the stand-ins in stubs/ and a registry and
    /// an event log of the tests' own (Mono's MONO_REGISTRY_PATH and MONO_EVENTLOG_TYPE).
    /// </summary>
    public class BatteryReportProviderTests : IDisposable
    {
        private const string POWER_SCHEMES = @"SYSTEM\CurrentControlSet\Control\Power\User\PowerSchemes";
        private const string CURRENT_VERSION = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        /// <summary>
        /// Name of the scheme key that both overlay values point to and that holds the FriendlyName
        /// set in the constructor.
        /// </summary>
        private const string OVERLAY = "ded574b5-45a0-4f42-8737-46345c09c238";

        private static readonly string ConfigurationFile = Path.Combine(
            Path.GetDirectoryName(typeof(BatteryReportProvider).Assembly.Location), "TaConfiguration.json");

        /// <summary>
        /// The GUID is new for each instance, and xUnit builds an instance per test, so every test
        /// gets a fresh state file, report and event log.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "battery-tests-" + Guid.NewGuid());
        /// <summary>
        /// Read once per test so that Dispose can write it back after tests that rewrite or delete
        /// the configuration file.
        /// </summary>
        private readonly string _configuration = File.ReadAllText(ConfigurationFile);
        private readonly ListDataClassCollector _collector = new ListDataClassCollector();

        static BatteryReportProviderTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry"));
            var stubs = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the output directory to the first ancestor that holds stubs/powercfg,
            // so the programs there are found before any on the existing PATH.
            while (!File.Exists(Path.Combine(stubs.FullName, "stubs", "powercfg")))
            {
                stubs = stubs.Parent;
            }
            Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs.FullName, "stubs") +
                Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        public BatteryReportProviderTests()
        {
            // Keeps the event log under this test's own folder, so Events() returns only this
            // test's entries.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(this._folder, "events"));
            SetBattery("SerialNumber", "SN-1234");
            SetBattery("Chemistry", "LION");
            SetBattery("DesignCapacity", "50000");
            SetBattery("FullChargeCapacity", "45000");
            SetBattery("CycleCount", "42");
            // Expected as "04:33:44" and "26:00:00"; one day plus two hours counts as 26 hours.
            Environment.SetEnvironmentVariable("POWERCFG_RUNTIME_DesignCapacity", "PT4H33M44S");
            Environment.SetEnvironmentVariable("POWERCFG_RUNTIME_FullChargeCapacity", "P1DT2H");
            Environment.SetEnvironmentVariable("POWRPROF_BATTERIES_PRESENT", "1");
            // Expected back as SupportedSleepStates 12, that is S3 (4) plus S4 (8).
            Environment.SetEnvironmentVariable("POWRPROF_SLEEP_STATES", "S3,S4");
            Environment.SetEnvironmentVariable("POWRPROF_ACTIVE_SCHEME_NAME", "Balanced");
            // Reset for every test because the registry folder outlives each test and some tests
            // change or delete these values.
            SetRegistry(CURRENT_VERSION, "CurrentMajorVersionNumber", 10);
            SetRegistry(@"SOFTWARE\IXVEVO\TouchpointAnalyticsClient", "TenantID", "tenant-a");
            SetRegistry(POWER_SCHEMES, "ActiveOverlayAcPowerScheme", OVERLAY);
            SetRegistry(POWER_SCHEMES, "ActiveOverlayDcPowerScheme", OVERLAY);
            SetRegistry(POWER_SCHEMES + "\\" + OVERLAY, "FriendlyName",
                @"@%SystemRoot%\system32\powrprof.dll,-13,Best Performance Overlay");
        }

        public void Dispose()
        {
            File.WriteAllText(ConfigurationFile, this._configuration);
            Directory.Delete(this._folder, true);
        }

        [Fact]
        public void CollectsTheBatteryReport()
        {
            // Only this test removes the DC overlay value; the constructor restores it for the
            // others.
            DeleteRegistry(POWER_SCHEMES, "ActiveOverlayDcPowerScheme");

            // Exactly one data class must be collected, and it must be a BatteryReportDataClass.
            var collected = Assert.IsType<BatteryReportDataClass>(Assert.Single(Run()));

            var json = JObject.FromObject(collected);
            // The serialized data class must have JSON properties named "1" through "12".
            Assert.All(Enumerable.Range(1, 12), name => Assert.NotNull(json.Property(name.ToString())));
            Assert.Equal("SN-1234", collected.BatterySerialNumber);
            Assert.Equal("LION", collected.BatteryType);
            Assert.Equal(50000, collected.DesignCapacity);
            Assert.Equal(45000, collected.FullChargeCapacity);
            // 45000 / 50000 = 90 %.
            Assert.Equal("90", collected.BatteryHealth);
            Assert.Equal("42", collected.CycleCount);
            Assert.Equal("04:33:44", collected.BatteryLifeAtDesignCapacity);
            Assert.Equal("26:00:00", collected.BatteryLifeAtFullChargeCapacity);
            Assert.Equal("Best Performance", collected.ActiveOverlayAcPowerScheme);
            Assert.Equal("Better Performance", collected.ActiveOverlayDcPowerScheme);
            Assert.Equal(12, collected.SupportedSleepStates);
            Assert.Equal("Balanced", collected.ActivePowerScheme);
            // Opening with FileShare.None fails while any other handle holds the report, so this
            // checks that the provider has released the file.
            File.Open(Path.Combine(this._folder, "BatteryReport.xml"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void CollectsOnlyWhenTheReportChanged()
        {
            // The second run matches the data kept in state.json and is not collected; Collected
            // accumulates over all runs in the test.
            Run();
            Run();
            Assert.Single(this._collector.Collected);

            SetBattery("FullChargeCapacity", "44999");
            Run();
            Assert.Equal(2, this._collector.Collected.Count);
            // 44999 / 50000 = 89.998 %, expected as "89", so the percentage is cut off rather than
            // rounded.
            Assert.Equal("89", ((BatteryReportDataClass)this._collector.Collected[1]).BatteryHealth);
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData("{\"providers\":{\"BatteryReport\":{\"tenants\":[\"tenant-b\"]}}}", false)]
        [InlineData("{\"providers\":{\"BatteryReport\":{\"tenants\":[\"tenant-a\"]}}}", true)]
        public void CollectsOnlyForAnEnrolledTenant(string configuration, bool enrolled)
        {
            if (configuration == null)
            {
                // With the file gone, ReadList returns null, and the test expects the device to
                // count as not enrolled.
                File.Delete(ConfigurationFile);
            }
            else
            {
                File.WriteAllText(ConfigurationFile, configuration);
            }

            // Enrolled only when the tenants list contains "tenant-a", the TenantID set in the
            // registry by the constructor.
            Assert.Equal(enrolled, Run().Count == 1);
            Assert.Equal(!enrolled, Events().Any(e => e.InstanceId == (long)WindowsEventCodes.TenantNotEnrolled));
            // No report file is expected when the tenant is not enrolled.
            Assert.Equal(enrolled, File.Exists(Path.Combine(this._folder, "BatteryReport.xml")));
        }

        [Theory]
        [InlineData(null)]
        [InlineData(6)]
        public void CollectsNothingBeforeWindows10(int? majorVersion)
        {
            if (majorVersion == null)
            {
                // A missing value reads as default(int), that is 0, in RegistryUtils, so 0 >= 10
                // fails just as 6 does.
                DeleteRegistry(CURRENT_VERSION, "CurrentMajorVersionNumber");
            }
            else
            {
                SetRegistry(CURRENT_VERSION, "CurrentMajorVersionNumber", majorVersion.Value);
            }

            Assert.Empty(Run());
            Assert.Contains(Events(), e => e.InstanceId == (long)WindowsEventCodes.OSVersionUnsupported);
        }

        [Fact]
        public void CollectsNothingWithoutABattery()
        {
            Environment.SetEnvironmentVariable("POWRPROF_BATTERIES_PRESENT", "0");

            Assert.Empty(Run());
            Assert.Contains(Events(), e => e.Message == "Device is without battery");
        }

        [Fact]
        public void CollectsNothingFromAReportWithoutTheBatterysValues()
        {
            foreach (var name in new[] { "SerialNumber", "Chemistry", "DesignCapacity", "FullChargeCapacity", "CycleCount" })
            {
                // A null value removes the environment variable.
                SetBattery(name, null);
            }

            Assert.Empty(Run());
            Assert.Contains(Events(), e => e.Message == "Handling fallback mechanishm");

            var path = Environment.GetEnvironmentVariable("PATH");
            // With PATH holding only the test folder, no external program can be found, and the
            // run must still collect nothing; the finally block puts PATH back for later tests.
            Environment.SetEnvironmentVariable("PATH", this._folder);
            try
            {
                Assert.Empty(Run());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void AFailingRunCollectsNothingAndWritesAnEvent()
        {
            // Created first because File.WriteAllText does not create missing directories.
            Directory.CreateDirectory(this._folder);
            // Json.NET throws on this text when ProviderStateFile.Read parses it; the test expects
            // a BatteryOtherException event and nothing collected.
            File.WriteAllText(Path.Combine(this._folder, "state.json"), "not json");

            Assert.Empty(Run());
            Assert.Contains(Events(), e => e.InstanceId == (long)WindowsEventCodes.BatteryOtherException);
        }

        private System.Collections.Generic.List<DataClass> Run()
        {
            // A new provider for each run, but always the same state path and the same collector,
            // so the list returned holds everything collected so far.
            var provider = new BatteryReportProvider { AdditionalDataFolder = this._folder };
            provider.CollectNewDataClasses(new ProviderStateFile(Path.Combine(this._folder, "state.json")), this._collector);
            return this._collector.Collected;
        }

        private static EventLogEntry[] Events()
        {
            // The Application log does not exist until an event has been written, so this returns
            // an empty array.
            if (!EventLog.Exists("Application"))
            {
                return new EventLogEntry[0];
            }

            using (var eventLog = new EventLog("Application"))
            {
                return eventLog.Entries.Cast<EventLogEntry>().ToArray();
            }
        }

        private static void SetBattery(string name, string value)
        {
            Environment.SetEnvironmentVariable("POWERCFG_BATTERY_" + name, value);
        }

        private static void SetRegistry(string path, string name, object value)
        {
            // CreateSubKey opens the key or creates it, so the key is never null here.
            using (var key = Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue(name, value);
            }
        }

        private static void DeleteRegistry(string path, string name)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(path))
            {
                // Passing false makes a value that is already missing not an error.
                key.DeleteValue(name, false);
            }
        }
    }
}
