/*
 * Pairs a container name with a list of student ids. The list starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Models.AzureAccess
{
    public class AzureAccessModel
    {
        public string Container { get; set; }
        public List<Guid> Students { get; set; } = new List<Guid>();
    }
}
