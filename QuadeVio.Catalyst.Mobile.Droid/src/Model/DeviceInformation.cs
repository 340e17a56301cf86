/*
 * Holds screen, memory and hardware facts about the device, plus two static helpers that convert
 * raw values into megabytes and density-independent units.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public class DeviceInformation
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
       
       
        public string OSVersion { get; set; }
        public int SDKVersion { get; set; }

        public bool IsKindle { get; set; }
        public bool MakeCalls { get; set; }        

        public string DensityDpi { get; set; }
        public float Density { get; set; }
       
        public double AllocatedHeapMB { get; set; }
        public double AvailableHeapMB { get; set; }
        public double FreeHeapMB { get; set; }

        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public int WidthDpi { get; set; }
        public int HeightDpi { get; set; }

        public int NavBarHeightPixels { get; set; }
        public int StatusBarHeightPixels { get; set; }
        public int NavBarHeightDpi { get; set; }
        public int StatusBarHeightDpi { get; set; }
        public bool IsSamsung { get; set; }

        public bool IsTablet { get; set; }
        public bool IsOpenGlAvailable { get; set; }

        public bool HasVibrate { get; set; }

        /// <summary>
        /// Divides by 1048576, which is 1024 × 1024, turning a byte count into mebibytes. Example:
        /// 268435456 bytes gives 256.0.
        /// </summary>
        public static double CalculateHeapMB(
            long heap)
        {
            return heap/1048576.0;
        }

        /// <summary>
        /// Divides pixels by the density scale, and the int cast truncates toward zero. Example:
        /// 1080 px at density 2.625 gives 411.43, returned as 411.
        /// </summary>
        public static int CalculateDpi(float pixelValue, float density)
        {
            return (int) (pixelValue/density);
        }
    }
}
