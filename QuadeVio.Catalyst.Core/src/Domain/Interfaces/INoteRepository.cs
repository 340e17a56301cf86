/*
 * Declares listing the notes of one student case and reading a single note by id.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface INoteRepository
    {
        IList<Note> GetStudentNotes(Guid studentCaseId);
        Note Get(Guid id);
    }
}
