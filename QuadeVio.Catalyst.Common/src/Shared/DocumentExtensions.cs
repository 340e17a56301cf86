/*
 * Lists the file extensions accepted for document transfer. Valid is a public static array field,
 * so any code can reassign it or change its entries. The entries are lowercase with a leading dot,
 * so a comparison against them must use the same form.
 */
namespace QuadeVio.Catalyst.Shared
{
    /// <summary>
    /// Helper string class to get the valid extensions that are used while
    /// uploading and/or downloading documents
    /// </summary>
    public class DocumentExtensions
    {
        /// <summary>
        /// Empty; Valid is static and needs no instance.
        /// </summary>
        public DocumentExtensions()
        {
        }

        public static string[] Valid = new string[]{".docx", ".doc", ".pdf", ".tiff", ".jpg", ".png", ".xlsx", ".gif", ".txt", ".csv"};
    }
}
