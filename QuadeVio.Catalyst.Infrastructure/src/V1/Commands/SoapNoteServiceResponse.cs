/*
 * Mutable record of a service on a soap note, holding id, name and start and end times, changed
 * through the Update methods or the public setters.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class SoapNoteServiceResponse
	{
		public SoapNoteServiceResponse(Guid serviceId, string name, DateTime start, DateTime end)
		{
			this.ServiceId = serviceId;
			this.Name = name;
			this.Start = start;
			this.End = end;
		}
		/// <summary>
		/// Leaves Name null; the three explicit default assignments match what the properties
		/// already start as.
		/// </summary>
		public SoapNoteServiceResponse()
		{
			ServiceId = default(Guid);
			Start = default(DateTime);
			End = default(DateTime);
		}

		public Guid ServiceId { get; set; }
		public DateTime Start { get; set; }
		public DateTime End { get; set; }
		public string Name { get; set; }

		public void UpdateStart(DateTime start)
		{
			this.Start = start;
		}

		public void UpdateEnd(DateTime end)
		{
			this.End = end;
		}

		public void UpdateService(Guid serviceId, string name)
		{
			this.ServiceId = serviceId;
			this.Name = name;
		}
	}
}
