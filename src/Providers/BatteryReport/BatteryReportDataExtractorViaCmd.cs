/*
 * Builds a BatteryReportDataClass by having powercfg write an XML battery report, reading serial
 * number, chemistry, capacities, cycle count and two runtimes from it in document order, then
 * adding power scheme and sleep state data from the registry and native helpers.
 * ExtractBatteryData drives the sequence: tenant check, OS check, report creation, parse, an
 * all-empty fallback check, then the extra data. The report path is fixed in the constructor and
 * shared by CreateBatteryDataFile and ParseBatteryReport, so creation has to come before parsing.
 * GetActiveOverlayPowerScheme also writes a public static field shared by every instance.
 */
using System;
using System.IO;
using System.Xml;
using IXVEVO.TouchpointAnalyticsClient.Commons;
using IXVEVO.TouchpointAnalyticsClient.Commons.Configuration;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.NativePackage;
using IXVEVO.TouchpointAnalyticsClient.Commons.PowerCfg;
using IXVEVO.TouchpointAnalyticsClient.Commons.Techpulse;
using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.BatteryReport;
using IXVEVO.TouchpointAnalyticsClient.Commons.Wrapper;
using System.Collections.Generic;
using Microsoft.Win32;
using TouchpointAnalyticsClientCommons.Code.TouchpointAnalyticsClient.Commons.Utils;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;

namespace IXVEVO.TouchpointAnalyticsClient.Providers.BatteryReport
{
    /// <summary>
    /// Passes itself as the first argument to OSHelper, PowerCfgHelperExtention and
    /// NativePowerDiagHelper, and calls GetTenantID on itself.
    /// </summary>
    public class BatteryReportDataExtractorViaCmd : INativeHelper, IDeviceOperatingSystem, ITechpulseData, IBatteryReportDataExtractor, IPowerCfg
    {
        #region Methods


        /// <summary>
        /// A failed tenant check stops here; a failed OS check sets the result to false but does not
        /// stop the steps after it.
        /// </summary>
        public bool ExtractBatteryData(out BatteryReportDataClass batteryReportDataclass)
        {

            // Starts true and is only ever cleared, so true comes back only when no step failed.
            bool dataCollected = true;
            // Created before the try, so the out parameter is always assigned, even when a later
            // step fails or returns early.
            batteryReportDataclass = new BatteryReportDataClass();
            try
            {

                 // The tenant check runs first and is the only check that stops everything at
                 // once.
                 if (!ValidateTenant())
                {
                    this._log.Error("The tenant is not enrolled for data collection for Battery Report Provider. ");
                    this._eventLog?.LogWindowsEventInformation("The tenant is not enrolled for data collection for Battery Report Provider. ", WindowsEventCodes.TenantNotEnrolled);
                    return dataCollected = false;
                }

                // An unsupported OS only clears the flag. The report is still created and parsed,
                // so the out object can be filled while the method returns false.
                if (!CheckOperatingSystem())
                {
                    this._log.Error("Operating system is not windows 10 or higher version of it.");
                    this._eventLog?.LogWindowsEventInformation("Operating system is not windows 10 or higher version of it. ", WindowsEventCodes.OSVersionUnsupported);
                    dataCollected = false;
                }

                // The single & evaluates both sides, so powercfg runs even on a device without a
                // battery. A created file with no battery falls to the else-if, and a failed file
                // on a battery device falls to the final else.
                if (CreateBatteryDataFile() & PowerOptimizationUtils.IsDeviceWithBattery)
                {
                    ParseBatteryReport(BatteryReportDataFile, ref batteryReportDataclass);
                    // True only when all seven of these fields are null, as happens when the
                    // report could not be opened, because ParseBatteryReport then returns before
                    // setting any of them.
                    if (batteryReportDataclass.BatterySerialNumber == null & batteryReportDataclass.BatteryType == null &
                            batteryReportDataclass.BatteryHealth == null & batteryReportDataclass.BatteryLifeAtDesignCapacity== null &
                            batteryReportDataclass.FullChargeCapacity == null & batteryReportDataclass.DesignCapacity == null & 
                            batteryReportDataclass.CycleCount == null)
                    {
                        this._log?.Info("This is the fallback mechanism being handled for battery report. ");
                        this._eventLog?.LogWindowsEventInformation("Handling fallback mechanishm", WindowsEventCodes.BatteryReportGenericException);
                        return dataCollected = false;
                    }
                    // The registry and native data are added only when the parse produced
                    // something.
                    GetOtherBatteryData(ref batteryReportDataclass);
                }
                else if(!PowerOptimizationUtils.IsDeviceWithBattery)
                {
                    this._log?.Info("This device has no battery. ");
                    this._eventLog?.LogWindowsEventInformation("Device is without battery", WindowsEventCodes.BatteryReportGenericException);
                    return dataCollected = false;
                }
                else
                {
                    dataCollected = false;
                }

                
            }
            catch (Exception ex)
            {
                // Any exception ends collection with false, and the out object keeps whatever was
                // filled before the throw.
                this._log?.Info("Extract data for battery report has failed abruptly. ");
                this._eventLog?.LogWindowsEventInformation("Extract data has thrown an exception. ", WindowsEventCodes.BatteryReportGenericException);
                dataCollected = false;
            }

            return dataCollected;
        }

        /// <summary>
        /// Every lookup advances one forward-only reader, so the calls must follow the element
        /// order of the report. Moving one earlier would make later lookups miss their elements.
        /// </summary>
        private void ParseBatteryReport(FileInfo batteryReportFile, ref BatteryReportDataClass batteryReportDataclass)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are parsed, but with no resolver no external DTD or entity is fetched.
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;
            XmlReader xmlReader;
            try
            {
                // If the file cannot be opened, nothing is set on the object, not even DateTime.
                xmlReader = XmlReader.Create(batteryReportFile.FullName, settings);
            }
            catch (Exception ex)
            {
                this._log?.Error("Exception occurred in ParseBatteryReport(). Exception :: " + ex.Message);
                this._eventLog?.LogWindowsEventError("Exception occurred in ParseBatteryReport().  Exception :: " + ex.Message, WindowsEventCodes.BatteryOtherException);
                return;
            }

            batteryReportDataclass.DateTime = DateTime.Now;

            batteryReportDataclass.BatterySerialNumber = GetXmlElementValue(ref xmlReader, "SerialNumber");
            batteryReportDataclass.BatteryType = GetXmlElementValue(ref xmlReader, "Chemistry");
            // The initial 1 is always overwritten, because TryParse sets 0 on failure, so health
            // is skipped whenever design capacity is missing or not numeric.
            int designCapacity = 1;
            if (int.TryParse(GetXmlElementValue(ref xmlReader, "DesignCapacity"), out designCapacity))
            {
                batteryReportDataclass.DesignCapacity = designCapacity;
            }

            int fullChargeCapacity = 0;
            if (int.TryParse(GetXmlElementValue(ref xmlReader, "FullChargeCapacity"), out fullChargeCapacity ))
            {
                batteryReportDataclass.FullChargeCapacity = fullChargeCapacity;
            }
            if (designCapacity != 0)
            {
                // Integer percentage that truncates: full 44999 against design 50000 gives 4499900
                // / 50000 = 89. If full charge failed to parse, the result is "0", and it goes
                // above 100 when full charge exceeds design.
                int batterHealthPercentage = (fullChargeCapacity * 100) / designCapacity;
                batteryReportDataclass.BatteryHealth = batterHealthPercentage.ToString();
            }
                
            batteryReportDataclass.CycleCount = GetXmlElementValue(ref xmlReader, "CycleCount");
            // The first ActiveRuntime after CycleCount goes to design capacity, and the next one
            // found goes to full charge capacity.
            var designCapacityActiveRuntime = GetXmlElementValue(ref xmlReader, "ActiveRuntime");
            batteryReportDataclass.BatteryLifeAtDesignCapacity = PowerCfgHelperExtention.ConvertTimeFromPtToHHmmSS(this, this._log, designCapacityActiveRuntime);

            var fullChargeCapacityActiveRuntime = GetXmlElementValue(ref xmlReader, "ActiveRuntime");
            batteryReportDataclass.BatteryLifeAtFullChargeCapacity = PowerCfgHelperExtention.ConvertTimeFromPtToHHmmSS(this, this._log, fullChargeCapacityActiveRuntime);
            // GetXmlElementValue catches its own exceptions, so a missing element does not skip
            // this Dispose.
            xmlReader.Dispose();

        }

        /// <summary>
        /// Sleep states and the active scheme name are set only when the native helper returns
        /// true; otherwise they stay null.
        /// </summary>
        private void GetOtherBatteryData(ref BatteryReportDataClass batteryReportDataclass)
        {
            batteryReportDataclass.ActiveOverlayAcPowerScheme = GetActiveOverlayPowerScheme("ActiveOverlayAcPowerScheme");
            batteryReportDataclass.ActiveOverlayDcPowerScheme = GetActiveOverlayPowerScheme("ActiveOverlayDcPowerScheme");

            int sleepStates;
            if (NativePowerDiagHelper.GetAvailableSleepStates(this, this._log, out sleepStates))
            {
                batteryReportDataclass.SupportedSleepStates = sleepStates;
            }

            string powerSchemeName;
            if (NativePowerDiagHelper.GetActivePowerSchemeName(this, this._log, out powerSchemeName))
            {
                batteryReportDataclass.ActivePowerScheme = powerSchemeName;
            }
           
        }

        /// <summary>
        /// A missing tenant list is treated as empty, which rejects every tenant. A "*" entry
        /// accepts all tenants, and any other entry must match the tenant ID exactly, case
        /// included.
        /// </summary>
        public bool ValidateTenant()
        {
            string tenantId = this.GetTenantID(this._log, this._eventLog);
            this._log?.Info("Tenant-ID :: " + tenantId);

            List<string> configuredTenantIds = TaConfigurationFile.Instance.ReadList<string>("providers.BatteryReport.tenants") ?? new List<string>();

            if (!configuredTenantIds.Contains("*") && !configuredTenantIds.Contains(tenantId))
            {
                this._log?.Info("BatteryReport Provider support is not enabled for Tenant.");
                this._eventLog?.LogWindowsEventInformation("Tenant is not enrolled so not collecting data. ", WindowsEventCodes.TenantNotEnrolled);
                return false;
            }
            return true;
        }

        private string GetXmlElementValue(ref XmlReader xmlReader, string elementName)
        {
            string elementValue = null;
            try
            {
                // ReadToFollowing leaves the reader at end of file when the element is absent, so
                // ReadElementContentAsString throws and null is returned, and every later lookup
                // on this reader also returns null.
                if (xmlReader != null && !string.IsNullOrWhiteSpace(elementName))
                {
                    xmlReader.ReadToFollowing(elementName);
                    elementValue = xmlReader.ReadElementContentAsString();
                }
            }
            catch (Exception ex)
            {
                this._log?.Error("Exception occurred in GetXmlElementValue(). Exception :: " + ex.Message);
                this._eventLog?.LogWindowsEventError("Exception occurred in GetXmlElementValue().  Exception :: " + ex.Message, WindowsEventCodes.BatteryXMLParseGenericException);
            }
            return elementValue;
        }


        /// <summary>
        /// Returns true if device has Windows 10 or higher
        /// </summary>
        /// <returns></returns>
        public bool CheckOperatingSystem()
        {
            // An exception counts as unsupported and is written only to the file log.
            try
            {
                if (!OSHelper.GetOsWindows10OrHigher(this, this._log))
                {
                    this._log?.Info("The device doesnot support Windows 10 or higher version of it. ");
                    this._eventLog?.LogWindowsEventInformation("Windows 10 or higher version is absent on this device. ", WindowsEventCodes.OSVersionUnsupported);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                this._log?.Error("Operating System is not windows 10 or higher. " + ex.Message);
                return false;
            }
        }

        private string GetActiveOverlayPowerScheme(string activeSchemeName)
        {
            try
            {
                // A missing value becomes empty, so the FriendlyName lookup then reads from the
                // PowerSchemes key path itself with a trailing separator.
                var activeScheme = RegistryUtils.ReadValue<string>(RegistryHive.LocalMachine,
                           @"SYSTEM\CurrentControlSet\Control\Power\User\PowerSchemes",
                           activeSchemeName) ?? String.Empty;

                var activeSchemePath = @"SYSTEM\CurrentControlSet\Control\Power\User\PowerSchemes" +
                                "\\" + activeScheme;
                ActiveOverlayPowerSchemeFriendlyName = RegistryUtils.ReadValue<string>(RegistryHive.LocalMachine,
                                          activeSchemePath, "FriendlyName") ?? String.Empty;
                // Keeps the text after the last comma, with "Overlay" removed and spaces trimmed:
                // "a,b,High Overlay" gives "High". An empty result becomes "Better Performance".
                string[] activeOverlaySchemeName = ActiveOverlayPowerSchemeFriendlyName.Split(',');
                ActiveOverlayPowerSchemeFriendlyName = activeOverlaySchemeName[activeOverlaySchemeName.Length - 1].Replace("Overlay", "").Trim();
                if (ActiveOverlayPowerSchemeFriendlyName.Length == 0) ActiveOverlayPowerSchemeFriendlyName = "Better Performance";
                return ActiveOverlayPowerSchemeFriendlyName.Trim();
            }
            catch (Exception ex)
            {
                this._log?.Error("Could not set Active Overlay Ac Power Scheme. " + ex.Message);
                return null;
            }
        }

        public bool CreateBatteryDataFile()
        {
            try
            {
                if (!BatteryReportDataFile.Directory.Exists)
                    BatteryReportDataFile.Directory.Create();

                // The output path is quoted so folders containing spaces survive. /xml requests
                // the format ParseBatteryReport reads, and /duration 1 limits the history to one
                // day.
                var cmdArg = "/C powercfg /batteryreport /output \"" + BatteryReportDataFile.FullName + "\" /xml /duration 1";

                if (!PowerCfgHelperExtention.CreateReport(this, this._log, cmdArg))
                {
                    this._log?.Error("Powercfg process has not exitted while getting BATTERY_REPORT_FILE.");
                    this._eventLog.LogWindowsEventError("Powercfg has not exitted while getting BATTERY_REPORT_FILE. ", WindowsEventCodes.PowerOptimizationGetBatteryReportTimeout);
                    return false;
                }
                return true;
            }
            catch(Exception ex)
            {
                // Any exception, including one from creating the directory, is reported as false.
                this._log?.Info("Unable to create a new file. " + ex.Message); 
                this._eventLog?.LogWindowsEventInformation("Unable to Create a new battery report " + ex.Message, WindowsEventCodes.PowerOptimizationGetBatteryReportTimeout);
                return false;
            }
        }

        #endregion

        #region Overrides of TechpulseData

        /// <summary>Log from where all logger instances are derived.</summary>
        private readonly ILog _log;

        private readonly IEventLog _eventLog;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Only builds the paths: Path.Combine with one argument returns it unchanged, giving
        /// AdditionalDataFolder\BatteryReport.xml. Nothing is created on disk here.
        /// </summary>
        public BatteryReportDataExtractorViaCmd(ILog log, IEventLog eventLog, string AdditionalDataFolder)
        {
            _log = log;
            _eventLog = eventLog;
            _batteryReportOutputDir =
                new DirectoryInfo(Path.Combine(AdditionalDataFolder));
          
            BatteryReportDataFile =
                    new FileInfo(Path.Combine(_batteryReportOutputDir.FullName,
                        BATTERY_REPORT_FILE));

        }
        #endregion

        #region Fields

        private const string BATTERY_REPORT_FILE = "BatteryReport.xml";

        /// <summary>
        /// Publicly settable, and read by both CreateBatteryDataFile and ParseBatteryReport, so a
        /// change redirects both.
        /// </summary>
        public FileInfo BatteryReportDataFile { get; set; }

        private DirectoryInfo _batteryReportOutputDir { get; set; }

        /// <summary>
        /// Static, so all instances share it. Each GetActiveOverlayPowerScheme call overwrites it,
        /// leaving the DC result after GetOtherBatteryData.
        /// </summary>
        public static string ActiveOverlayPowerSchemeFriendlyName = "Not Found";

        public static string ActivePowerSchemeFriendlyName = "Not Found";

        #endregion
    }
}
