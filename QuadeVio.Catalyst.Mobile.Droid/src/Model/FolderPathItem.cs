/*
 * Names one step of a folder path, where a null DocumentId can mark a step with no document behind
 * it.
 */
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public class FolderPathItem
    {
        public Guid? DocumentId { get; set; }
        public string ItemName { get; set; }
    }
}
