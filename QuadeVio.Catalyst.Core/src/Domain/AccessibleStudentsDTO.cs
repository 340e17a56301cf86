/*
 * Bundles a list of assigned students with the date and time they were last updated.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Domain
{
    public class AccessibleStudentsDTO
    {
        public IList<AssignedStudent> Students { get; set; }
        public DateTime DateLastUpdated { get; set; }
    }
}
