/*
 * Holds one battery snapshot as a DataClass, with twelve battery and power plan fields written to
 * JSON under the short names "1" to "12" in place of their property names. Equals and GetHashCode
 * both cover exactly those twelve fields and leave out DateTime, so two snapshots with the same
 * readings taken at different times compare equal here.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using Newtonsoft.Json;
using System;

namespace IXVEVO.TouchpointAnalyticsClient.DataClasses.BatteryReport
{
    /// <summary>
    /// Registered under the data class key "7.69", and ClassVersion reports "1.0" for this shape.
    /// </summary>
    [DataClassKey("7.69")]
    public class BatteryReportDataClass : DataClass
    {
        #region Overrides of DataClass

        /// <summary>The version.</summary>
        public override string ClassVersion => "1.0";

        /// <summary>The data.</summary>
        public override DateTime DateTime { get; set; }

        [JsonProperty("1")]
        public string BatterySerialNumber { get; set; }

        [JsonProperty("2")]
        public string BatteryType { get; set; }

        /// <summary>
        /// Nullable, so a capacity the extractor could not parse stays null rather than becoming 0.
        /// </summary>
        [JsonProperty("3")]
        public int? FullChargeCapacity { get; set; }

        [JsonProperty("4")]
        public int? DesignCapacity { get; set; }

        [JsonProperty("5")]
        public string BatteryLifeAtDesignCapacity { get; set; }

        /// <summary>
        /// Text as returned by the extractor's runtime conversion, not a number of seconds.
        /// </summary>
        [JsonProperty("6")]
        public string BatteryLifeAtFullChargeCapacity { get; set; }

        [JsonProperty("7")]
        public string BatteryHealth { get; set; }

        [JsonProperty("8")]
        public string ActiveOverlayAcPowerScheme { get; set; }

        [JsonProperty("9")]
        public string ActiveOverlayDcPowerScheme { get; set; }

        [JsonProperty("10")]
        public int? SupportedSleepStates { get; set; }

        /// <summary>
        /// Stored as the raw string read from the report, without parsing.
        /// </summary>
        [JsonProperty("11")]
        public string CycleCount { get; set; }

        [JsonProperty("12")]
        public string ActivePowerScheme { get; set; }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 chain wrap on overflow instead of throwing when
            // the build uses checked arithmetic.
            unchecked
            {
                var hashCode = (BatterySerialNumber != null ? BatterySerialNumber.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (BatteryType != null ? BatteryType.GetHashCode() : 0);
                // A null capacity and a capacity of 0 both contribute 0 here, so they hash alike
                // even though Equals treats them as different.
                hashCode = (hashCode * 397) ^ (FullChargeCapacity.GetValueOrDefault() == 0 ? 0 : FullChargeCapacity.GetHashCode());
                hashCode = (hashCode * 397) ^ (DesignCapacity.GetValueOrDefault() == 0 ? 0 : DesignCapacity.GetHashCode());
                hashCode = (hashCode * 397) ^ (BatteryLifeAtDesignCapacity != null ? BatteryLifeAtDesignCapacity.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (BatteryLifeAtFullChargeCapacity != null ? BatteryLifeAtFullChargeCapacity.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (BatteryHealth != null ? BatteryHealth.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ActiveOverlayAcPowerScheme != null ? ActiveOverlayAcPowerScheme.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ActiveOverlayDcPowerScheme != null ? ActiveOverlayDcPowerScheme.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (SupportedSleepStates == null ? 0 : SupportedSleepStates.GetHashCode());
                hashCode = (hashCode * 397) ^ (CycleCount != null ? CycleCount.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ActivePowerScheme != null ? ActivePowerScheme.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Compares field by field with ==, so strings match by ordinal value and nullable ints
        /// match when both are null or both hold the same number. A null obj gives false.
        /// </summary>
        protected bool Equals(BatteryReportDataClass obj)
        {
            if (obj != null &&
                BatterySerialNumber == obj.BatterySerialNumber &&
                BatteryType == obj.BatteryType &&
                FullChargeCapacity == obj.FullChargeCapacity &&
                DesignCapacity == obj.DesignCapacity &&
                BatteryLifeAtDesignCapacity == obj.BatteryLifeAtDesignCapacity &&
                BatteryLifeAtFullChargeCapacity == obj.BatteryLifeAtFullChargeCapacity &&
                BatteryHealth == obj.BatteryHealth &&
                ActiveOverlayAcPowerScheme == obj.ActiveOverlayAcPowerScheme &&
                ActiveOverlayDcPowerScheme == obj.ActiveOverlayDcPowerScheme &&
                SupportedSleepStates == obj.SupportedSleepStates &&
                CycleCount == obj.CycleCount &&
                ActivePowerScheme == obj.ActivePowerScheme)
                return true;
            return false;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact runtime type, so an instance of a derived type never equals an
            // instance of this class.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            // The cast cannot fail because the type check above has passed.
            return Equals((BatteryReportDataClass)obj);
        }

        #endregion
    }
}
