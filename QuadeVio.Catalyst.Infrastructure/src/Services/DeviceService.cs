/*
 * Two unit conversions: bytes to mebibytes, so 52428800 gives 50.0, and pixels divided by screen
 * density, truncated to an int.
 */
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using Xamarin.Essentials;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class DeviceService
    {
        public static double CalculateHeapMB(long heap) => heap / (double)(1024 * 1024);

        public static int CalculateDpi(float pixelValue, float density) => (int)(pixelValue / density);
    }
}
