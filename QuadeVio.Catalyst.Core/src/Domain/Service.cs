/*
 * Stores a named service as a SQLite row keyed by ServiceId, with its ServiceCode indexed.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class Service : Entity<Service>
    {
        [PrimaryKey]
        public Guid ServiceId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        [Indexed]
        public string ServiceCode { get; set; }
    }
}
