using QuadeVio.Catalyst.Enums;
using Newtonsoft.Json;

namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    /// <summary>
    /// Acts as a static bridge to the native implemenatations.
    /// </summary>
    public class Platform
    {
        public static IConsole Console { get; set; }
        public static IFileSystem FileSystem { get; set; }
        public static string ApplicationDirectory { get; set; }
        public static IConsole Log { get; set; }
        public static IWebStreamReader WebStreamReader { get; set; }
        public static AppPlatform AppPlatform { get; set; }
        public static ICrypto Crypto { get; set; }

        /// <summary>
        /// Deserialize to the default type(Newtonsoft).
        /// </summary>
        public static T Deserialize<T>(string s)
        {
            return JsonConvert.DeserializeObject<T>(s);
        }
    }
}
