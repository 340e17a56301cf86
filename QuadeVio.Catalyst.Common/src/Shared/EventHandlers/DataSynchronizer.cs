/*
 * Defines the event arguments for sync progress, queueing and errors, each tied to a client case
 * id.
 */
using System;

namespace QuadeVio.Catalyst.Shared.EventHandlers
{
	/// <summary>
	/// Completed is a decimal while Total is an int, so progress can be fractional, for example 2.5
	/// of 5.
	/// </summary>
	public class SyncArgs : EventArgs
	{
		public SyncArgs(Guid studentCaseId, decimal completed, int total, bool isCompleted, string message)
		{
			StudentCaseId = studentCaseId;
			Completed = completed;
			Total = total;
			IsCompleted = isCompleted;
			Message = message;
		}

		/// <summary>
		/// StudentCaseId alone has a public setter, and the other values are fixed at construction.
		/// </summary>
		public Guid StudentCaseId { get; set; }

		public decimal Completed { get; private set; }

		public int Total { get; private set; }

		public bool IsCompleted { get; private set; }

		public string Message { get; private set; }
	}

	public class QueueArgs : EventArgs
    {

        public QueueArgs(Guid studentCaseId)
        {
            StudentCaseId = studentCaseId;
        }

        public Guid StudentCaseId { get; set; }
    }

    public class ErrorArgs : EventArgs
    {
        public ErrorArgs(Guid studentCaseId, string message)
        {
            StudentCaseId = studentCaseId;
            Message = message;
        }

        public Guid StudentCaseId { get; private set; }

        public string Message { get; private set; }
    }
}
