/*
 * A student's consequence with its name, definition, and deleted and archived flags.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class ConsequenceModel
    {
        public Guid Id { get; set; }
        public Guid StudentCaseId { get; set; }
        public string Name { get; set; }
        public string Definition { get; set; }
        public bool IsDeleted { get; set; }
        public bool Archived { get; set; }
    }
}
