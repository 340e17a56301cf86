/*
 * Stores a named service location with a contact name and postal address as a SQLite row keyed by
 * ServiceLocationId.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class ServiceLocation : Entity<ServiceLocation>
    {
        [PrimaryKey]
        public Guid ServiceLocationId { get; set; }

        /// <summary>
        /// Indexed so a patient's locations can be found without scanning the table.
        /// </summary>
        [Indexed]
        public Guid PatientId { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string Street3 { get; set; }
        public string City { get; set; }
        public string StateCode { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
    }
}
