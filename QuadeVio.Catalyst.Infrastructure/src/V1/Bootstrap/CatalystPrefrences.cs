namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    /// <summary>
    /// The app's preferences: the build number the app last ran with.
    /// </summary>
    public class CatalystPrefrences
    {
        public int Version { get; set; }
    }
}
