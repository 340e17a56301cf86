/*
 * Plain data for a named step of a target, with an SD text, an optional display order, and enabled
 * and deleted flags.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class StepModel
    {
        public Guid StepId { get; set; }
        public Guid TargetId { get; set; }
        public int? DisplayOrder { get; set; }
        public string Name { get; set; }
        public string SD { get; set; }
        public bool Enabled { get; set; }
        public bool IsDeleted { get; set; }
    }
}
