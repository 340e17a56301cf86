/*
 * Carries a device's identity, platform, versions, and screen and memory details as one record,
 * and decides whether enough of it is present to be used. The nullable fields can stay unset
 * without affecting validity.
 */
using System;
namespace QuadeVio.Catalyst.Shared
{
    public class DeviceInfoModel
    {
        public string Name { get; set; }

        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string OSVersion { get; set; }
        public int CatalystVersion { get; set; }
        /// <summary>
        /// These Version objects, unlike the int CatalystVersion, play no part in IsValid.
        /// </summary>
        public Version CatalystAppVersion { get; set; }
        public Version ForceNewRegistrationVersion { get; set; }
        public string UniqueIdentifier { get; set; }
        public string PlatformName { get; set; }
        public string XamarinVersion { get; set; }
        public long? AllocatedHeap { get; set; }
        public long? AvailableHeap { get; set; }
        public long? FreeHeap { get; set; }
        public float? Density { get; set; }
        public string DensityDpi { get; set; }
        public int? SDKVersion { get; set; }
        public bool? CanMakeCalls { get; set; }
        public int? WidthPixels { get; set; }
        public int? HeightPixels { get; set; }
        public int? NavBarHeightPixels { get; set; }
        public int? StatusBarHeightPixels { get; set; }
        /// <summary>
        /// True only when CatalystVersion is positive and Model, OSVersion, UniqueIdentifier and
        /// Name are all non-null and non-empty. A CatalystVersion of 0 fails even when every string
        /// is set, while a Name of only spaces passes.
        /// </summary>
        public bool IsValid()
        {
            return CatalystVersion > 0
                && !string.IsNullOrEmpty(Model)
                    && !string.IsNullOrEmpty(OSVersion)
                        && !string.IsNullOrEmpty(UniqueIdentifier)
                            && !string.IsNullOrEmpty(Name);
        }
    }
}
