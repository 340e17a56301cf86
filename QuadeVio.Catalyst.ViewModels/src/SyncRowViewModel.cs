using System;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// A student in the student sync list: whether it is on the device, how far its download has
    /// come, and when it was last synced.
    /// </summary>
    public class SyncRowViewModel
    {
        public Guid StudentCaseId { get; set; }

        public string StudentName { get; set; }

        public bool Selected { get; set; }

        public bool IsComplete { get; set; }

        /// <summary>
        /// From 0 to 100.
        /// </summary>
        public int Progress { get; set; }

        public string LastSyncDate { get; set; }

        public string Message { get; set; }
    }
}
