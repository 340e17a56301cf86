/*
 * Declares a lookup of form entry parameters matched by three ids together: entity, form and
 * answer type.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface IFormEntryParameterRepository
    {
        IList<FormEntryParameters> GetFormEntryParameters(Guid formEntityId, Guid formId, Guid formAnswerTypeId);
    }
}
