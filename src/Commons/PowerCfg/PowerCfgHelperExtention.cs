using System;
using System.Diagnostics;
using System.Xml;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.PowerCfg
{
    public static class PowerCfgHelperExtention
    {
        #region Methods

        /// <summary>
        /// Runs cmd.exe with the given arguments, hidden, and waits for it a bounded time. Returns
        /// whether it exited in that time.
        /// </summary>
        public static bool CreateReport(this IPowerCfg powerCfg, ILog log, string cmdArg)
        {
            var startInfo = new ProcessStartInfo("cmd.exe", cmdArg)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };
            using (var process = Process.Start(startInfo))
            {
                var exited = process.WaitForExit(REPORT_TIMEOUT_MILLISECONDS);
                log?.Info("cmd.exe " + cmdArg + (exited ? " exited with " + process.ExitCode : " has not exited"));
                return exited;
            }
        }

        /// <summary>
        /// An ISO 8601 duration as the battery report writes it to hours, minutes and seconds,
        /// hours counted on past a day: "PT4H33M44S" gives "04:33:44", "P1DT2H" gives "26:00:00".
        /// Null or unreadable input gives null.
        /// </summary>
        public static string ConvertTimeFromPtToHHmmSS(this IPowerCfg powerCfg, ILog log, string duration)
        {
            try
            {
                var time = XmlConvert.ToTimeSpan(duration);
                return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
            }
            catch (Exception ex)
            {
                log?.Error("Could not convert the duration '" + duration + "'. " + ex.Message);
                return null;
            }
        }

        #endregion

        #region Fields

        private const int REPORT_TIMEOUT_MILLISECONDS = 60000;

        #endregion
    }
}
