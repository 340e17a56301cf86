/*
 * Replaces the text of an existing anecdote identified by TargetDataId; Validate checks only that
 * id, not TargetId or Text.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class UpdateAnecdote : BaseCommand, ICommand
	{
		public Guid TargetDataId { get; private set; }
		public Guid TargetId { get; private set; }
		public string Text { get; private set; }

		public UpdateAnecdote(Guid targetId, Guid targetDataId, string text)
		{
			TargetId = targetId;
			TargetDataId = targetDataId;
			Text = text;
		}

		public void Validate()
		{
			ValidateGuid(TargetDataId);
		}
	}
}
