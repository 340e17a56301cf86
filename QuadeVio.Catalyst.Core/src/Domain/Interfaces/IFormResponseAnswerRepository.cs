/*
 * Declares reading, creating, updating and deleting the answers of form responses.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface IFormResponseAnswerRepository
    {
        IList<FormResponseAnswers> GetFormResponseAnswers(Guid formResponseId);
        /// <summary>
        /// This lookup takes only a form entry id, not a response id.
        /// </summary>
        FormResponseAnswers GetFormEntryAnswer(Guid formEntryId);
        void Update(FormResponseAnswers answer);
        void Create(FormResponseAnswers answer);
        void Delete(FormResponseAnswers answer);
    }
}
