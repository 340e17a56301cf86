/*
 * Declares reading the form entries of one form, or a single entry by id.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface IFormEntryRepository
    {
        IList<FormEntries> GetFormEntries(Guid formId);
        FormEntries Get(Guid id);
    }
}
