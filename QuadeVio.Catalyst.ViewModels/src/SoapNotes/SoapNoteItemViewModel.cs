/*
 * Bindable item for one SOAP note row, holding its ids, display strings and selection look. The
 * ids and Index are fixed at construction. The display properties raise PropertyChanged only when
 * their value actually changes, so the view refreshes only for real edits.
 */
using System;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
    public class SoapNoteItemViewModel: BaseViewModel
    {
        /// <summary>
        /// Only the initial selection state picks the colour: a selected item gets the green
        /// highlight and any other gets white. Later selection changes have to go through
        /// HighlightColor.
        /// </summary>
        public SoapNoteItemViewModel(Guid soapNoteResponseId, string name, string createdDate, string timeRange, bool isSelected, 
            string status, int index, Guid portalUserId, DateTime? lastUpdateDate, Guid formId, Guid soapNoteTemplateId)
        {
            Name = name;
            CreatedDate = createdDate;
            TimeRange = timeRange;
            SoapNoteResponseId = soapNoteResponseId;
            Status = status;
            Index = index;
            FormId = formId;
            SoapNoteTemplateId = soapNoteTemplateId;
            PortalUserId = portalUserId;
            LastUpdatedDate = lastUpdateDate;
            // SelectionAttribute always starts as FontAttributes.None, whatever isSelected is.
            SelectionAttribute = FontAttributes.None;
            if (isSelected)
            {
                HighlightColor = Color.FromHex("#52a300");
            }
            else
            {
                HighlightColor = Color.White;
            }
        }

        FontAttributes selectionAttribute;

        bool selectedIconVisible;

        public FontAttributes SelectionAttribute
        {
            get => selectionAttribute;
            set
            {
                // Returning early on an equal value avoids raising PropertyChanged when nothing
                // changed, and the other setters below follow the same rule.
                if (selectionAttribute == value)
                    return;

                selectionAttribute = value;
                OnPropertyChanged("SelectionAttribute");
            }
        }

        /// <summary>
        /// These ids have private setters, so only the constructor assigns them.
        /// </summary>
        public Guid SoapNoteResponseId { get; private set; }
        public Guid SoapNoteTemplateId { get; private set; }
        public Guid PortalUserId { get; private set; }
        public int Index { get; private set; }
        public Guid FormId { get; private set; }
        /// <summary>
        /// LastUpdatedDate can be set publicly but raises no change notification.
        /// </summary>
        public DateTime? LastUpdatedDate { get; set; }

        Color color;

        /// <summary>
        /// Color equality compares colour values, so assigning an equal colour raises no second
        /// notification.
        /// </summary>
        public Color HighlightColor
        {
            get { return color; }
            set
            {
                if (color == value)
                    return;

                color = value;
                OnPropertyChanged("HighlightColor");
            }
        }

        string status;

        public string Status
        {
            get { return status; }
            set
            {
                if (status == value)
                    return;

                status = value;
                OnPropertyChanged("Status");
            }
        }

        string name;

        public string Name
        {
            get => name;
            set
            {
                if (name == value)
                    return;

                name = value;
                OnPropertyChanged("Name");
            }
        }

        string createdDate;

        public string CreatedDate
        {
            get => createdDate;
            set
            {
                if (createdDate == value)
                    return;

                createdDate = value;
                OnPropertyChanged("CreatedDate");
            }
        }

        string timeRange;

        public string TimeRange
        {
            get => timeRange;
            set
            {
                if (timeRange == value)
                    return;

                timeRange = value;
                OnPropertyChanged("TimeRange");
            }
        }


    }
}
