/*
 * Plain settable fields for one momentary observation; with no constructor, every field stays
 * default until set, and Validate checks nothing.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class ScoreMomentaryData : BaseCommand, ICommand
	{
		public Guid MomentaryDataId { get; set; }
		public Guid TargetId { get; set; }
		public Guid TherapistId { get; set; }
		public bool HasExhibited { get; set; }
		public DateTime TimeStamp { get; set; }

		public void Validate()
		{

		}
	}
}
