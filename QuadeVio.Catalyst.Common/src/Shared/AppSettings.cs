/*
 * Process-wide settings held in static properties, so every reader sees the last value assigned;
 * they start as false and null until something sets them.
 */
namespace QuadeVio.Catalyst.Shared
{
    public static class AppSettings
    {
        public static bool IsTestMode { get; set; }
        public static string ServerAddress { get; set; }
    }
}
