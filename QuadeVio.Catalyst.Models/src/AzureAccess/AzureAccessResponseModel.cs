/*
 * Holds a container name and a list of tokens. Each token pairs a student id with a shared access
 * signature string and its expiration time. Tokens starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Models.AzureAccess
{
    public class AzureAccessResponseModel
    {
        public string Container { get; set; }
        public List<AzureAccessToken> Tokens { get; set; } = new List<AzureAccessToken>();
        
    }

    public class AzureAccessToken
    {
        public Guid StudentId { get; set; }
        public string SharedAccessSignature { get; set; }
        public DateTime ExpirationDate { get; set; }
    }
}
