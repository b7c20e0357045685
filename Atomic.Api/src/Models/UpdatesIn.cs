/*
 * Carries a product, its license or trial status and a version string, plus the enums for
 * products, statuses and the kind of version difference that VersionHelper.SmartEditVersionChanged
 * returns.
 */
using System;

namespace Atomic.Api.Models
{
    public class UpdatesIn
    {
        public ProductType Product { get; set; }
        public ProductStatus Status { get; set; }
        public String Version { get; set; }
    }
}

namespace Atomic.Api
{
    public enum ProductType
    {
        SmartEditForWord = 0,
        AtomicScribbler = 1,
    }

    public enum ProductStatus
    {
        AtomicWithSmartEditLicensed = 0,
        AtomicWithSmartEditTrialEnded = 1,
        AtomicWithSmartEditTrialOngoing = 2,
        SmartEditLicensed = 3,
        SmartEditTrialEnded = 4,
        SmartEditTrialOngoing = 5,
    }

    public enum VersionChange
    {
        Major = 0,
        Minor = 1,
        /// <summary>
        /// Lower means the given version is newer than SmartEditCurrentVersion, for example "7.0"
        /// against "6.4"; None also covers equal or unparsable versions.
        /// </summary>
        Lower = 2,
        None = 3,        
    }
}
