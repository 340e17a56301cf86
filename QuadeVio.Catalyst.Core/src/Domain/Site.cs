/*
 * Holds a site id and name and carries no SQLite mapping attributes.
 */
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class Site
    {
        public Guid SiteId { get; set; }
        public string Name { get; set; }
    }
}
