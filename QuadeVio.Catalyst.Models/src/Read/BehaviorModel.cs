/*
 * A student's behavior with its name, definition, data type, optional frequency sort order, and
 * deleted and archived flags.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class BehaviorModel
    {
        public Guid Id { get; set; }
        public Guid StudentCaseId { get; set; }
        public string Name { get; set; }
        public string Definition { get; set; }
        public int DataType { get; set; }
        public int? FrequencySortOrder { get; set; }
        public bool IsDeleted { get; set; }
        public bool Archived { get; set; }
    }
}
