/*
 * Describes a selectable behavior item tied to a student case, with a name, a definition, and
 * selected and archived flags.
 */
using System;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface IBehaviorEventItem
    {
        Guid Id { get; set; }
        Guid StudentCaseId { get; set; }
        string Name { get; set; }
        string Definition { get; set; }
        bool Selected { get; set; }
        bool Archived { get; set; }
    }
}
