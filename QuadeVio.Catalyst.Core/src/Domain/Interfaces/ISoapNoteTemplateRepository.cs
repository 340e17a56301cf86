/*
 * Declares a repository interface with no members, so implementing it requires nothing.
 */
namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface ISoapNoteTemplateRepository
    {
    }
}
