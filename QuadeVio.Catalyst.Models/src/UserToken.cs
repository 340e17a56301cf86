using System.Runtime.Serialization;

namespace QuadeVio.Catalyst.Models
{
    /// <summary>
    /// Token endpoint response. The endpoint uses the OAuth 2.0 field names
    /// (access_token, refresh_token). The DataMember names map them here without
    /// a package reference, because Newtonsoft honours [DataContract]/[DataMember].
    /// </summary>
    [DataContract]
    public class UserToken
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }
    }
}
