/*
 * Names a target and one data id to undo; it leaves ShouldSendToServer at its inherited value and
 * validates nothing.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class UndoTargetData : BaseCommand, ICommand
	{
		public Guid TargetId { get; private set; }
		public Guid DataId { get; private set; }

		public UndoTargetData(Guid targetId, Guid dataId)
		{
			TargetId = targetId;
			DataId = dataId;
		}

		public void Validate()
		{

		}
	}
}
