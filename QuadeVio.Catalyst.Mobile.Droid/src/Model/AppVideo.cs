/*
 * Plain data holder for a video file: its name, path, owning user and file ids, and whether a save
 * dialog should show.
 */
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public class AppVideo
    {
        public string FileName { get; set; }
        public string FilePath { get; set; } 

        public Guid UserId { get; set; }
        public Guid FileId { get; set; }
        public bool ShowSaveDialog { get; set; }
    }
}
