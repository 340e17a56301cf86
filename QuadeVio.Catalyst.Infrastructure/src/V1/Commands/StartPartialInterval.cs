/*
 * Starts partial interval recording for a student case with two int lengths, ObserveInterval and
 * RecordInterval, whose units are not fixed here; ShouldSendToServer is false and nothing is
 * validated.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class StartPartialInterval : BaseCommand, ICommand
	{
		public Guid StudentCaseId { get; set; }
		public int ObserveInterval { get; set; }
		public int RecordInterval { get; set; }

		public StartPartialInterval(Guid studentCaseId, int observeInterval, int recordInterval)
		{
			StudentCaseId = studentCaseId;
			ObserveInterval = observeInterval;
			RecordInterval = recordInterval;
			ShouldSendToServer = false;
		}

		public void Validate()
		{

		}
	}
}
