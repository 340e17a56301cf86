/*
 * Holds one SOAP note template row for binding: its display name, the form and template ids, and
 * its position. Name and SourceName raise OnPropertyChanged only when the new value differs from
 * the current one, so assigning the same string again sends no notification. The two static
 * Selected ids are shared by every instance, not stored per row.
 */
using QuadeVio.Catalyst.Domain;
using System;
using System.Windows.Input;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
	public class SoapNoteTemplateViewModel : BaseViewModel
	{
		#region fields

		string name;
		string sourceName;

		#endregion fields

		#region properties

		public Guid FormId { get; private set; }

		public Guid SoapNoteTemplateId { get; private set; }

		/// <summary>
		/// Static, so setting it from any row changes the value that every instance and caller
		/// reads.
		/// </summary>
		public static Guid SelectedFormId { get; set; }

		public static Guid SelectedTemplateId { get; set; }

		public int Index { get; private set; }

		public string Name {
			get { return name; }
			set {
				if (name == value) {
					return;
				}
				name = value;
				OnPropertyChanged(nameof(Name));
			}
		}

		public string SourceName {
			get { return sourceName; }
			set {
				if (sourceName == value) {
					return;
				}
				sourceName = value;
				OnPropertyChanged(nameof(SourceName));
			}
		}

		#endregion properties
		public SoapNoteTemplateViewModel(string name, Guid formid, Guid soapnotetemplateid, int index)
		{
			Name = name;
			Index = index;
			FormId = formid;
			SoapNoteTemplateId = soapnotetemplateid;

			// Writes the backing field rather than the property, so no change notification fires
			// while the object is being built. Tablets get the larger arrow image.
			if (Device.Idiom == TargetIdiom.Tablet) {
				sourceName = "FA_angle_right_big_808080.png";
			} else {
				sourceName = "FA_angle_right_808080.png";
			}

		}
	}
}
