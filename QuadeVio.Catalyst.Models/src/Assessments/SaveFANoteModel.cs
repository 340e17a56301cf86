/*
 * Empty model with only a parameterless constructor and no data.
 */
namespace QuadeVio.Catalyst.Models.Assessments
{
    public class SaveFANoteModel
    {
        public SaveFANoteModel()
        {
        }
    }
}
