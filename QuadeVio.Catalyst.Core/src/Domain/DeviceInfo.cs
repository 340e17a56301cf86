/*
 * Describes the device and app build as plain settable values, and checks that enough identity
 * fields are present for the description to count as valid.
 */
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class DeviceInfo
	{
		/// <summary>
		/// Only this constructor sets CatalystVersion; after the parameterless one it stays 0, so
		/// IsValid is false until it is assigned.
		/// </summary>
		public DeviceInfo(int currentVersion)
		{
			CatalystVersion = currentVersion;
		}

		public DeviceInfo() { }

		public string Name { get; set; }
		public string Manufacturer { get; set; }
		public string Model { get; set; }
		public string OSVersion { get; set; }
		public int CatalystVersion { get; set; }
		public Version CatalystAppVersion { get; set; }
		public Version ForceNewRegistrationVersion { get; set; }
		public string UniqueIdentifier { get; set; }
		public string PlatformName { get; set; }
        public string XamarinVersion { get; set; }
		public int? AllocatedHeap { get; set; }
		public int? AvailableHeap { get; set; }
		public int? FreeHeap { get; set; }
		public decimal? Density { get; set; }
		/// <summary>
		/// DensityDpi, NavBarHeightPixels and StatusBarHeightPixels start as "" or 0 rather than
		/// null.
		/// </summary>
		public string DensityDpi { get; set; } = "";
		public int? SDKVersion { get; set; }
		public bool? CanMakeCalls { get; set; }
		public int? WidthPixels { get; set; }
		public int? HeightPixels { get; set; }
		public int? NavBarHeightPixels { get; set; } = 0;
        public int? StatusBarHeightPixels { get; set; } = 0;

		public bool IsValid()
		{
			// True only when CatalystVersion is positive and Model, OSVersion, UniqueIdentifier
			// and Name are all non-empty; every other field may be missing.
			return CatalystVersion > 0 
				&& !String.IsNullOrEmpty(Model) 
				&& !String.IsNullOrEmpty(OSVersion) 
				&& !String.IsNullOrEmpty(UniqueIdentifier) 
				&& !String.IsNullOrEmpty(Name);
		}
	}
}
