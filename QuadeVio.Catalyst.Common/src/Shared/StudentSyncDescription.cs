/*
 * Holds one client's sync display state: name, progress value and id, whether it is selected, and
 * an error flag and code.
 */
namespace QuadeVio.Catalyst.Shared
{
    public class StudentSyncDescription
	{
		public bool IsError { get; set; }
		public int ProgressId { get; set; }
		public decimal Progress { get; set; }
		public string StudentName { get; set; }
		public bool Selected { get; set; }
		public string ErrorCode { get; set; }
	}
}
