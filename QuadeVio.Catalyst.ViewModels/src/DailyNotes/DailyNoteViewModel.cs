/*
 * Holds one daily note for editing and display. A new note gets a fresh id and the case and
 * therapist from UserData, while a stored note is rebuilt from saved values. Setters mark unsaved
 * edits in IsDirty and keep the timestamp as UTC plus a minute offset, from which LocalTime is
 * recomputed. Selection drives the derived highlight and font properties through change
 * notifications. Save creates a draft on its first call and updates it afterwards, Publish sends
 * the note with the current time, and both use the UnitOfWork owned by the instance.
 */
using QuadeVio.Catalyst.Infrastructure.Repositories;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.DailyNotes
{
    public class DailyNoteViewModel : BaseViewModel
    {
        private const int MAX_TITLE_CHARS = 75;
        private string _title;
        private string _body;
        private DateTime _timeStampUtc;
        private bool _isSelected;
        /// <summary>
        /// Each view model creates and keeps its own UnitOfWork for Save and Publish.
        /// </summary>
        private UnitOfWork unitOfWork = new UnitOfWork();

        public DailyNoteViewModel(UserData UserData)
        {
            NoteId = Guid.NewGuid();
            StudentCaseId = UserData.StudentCaseId;
            TherapistId = UserData.TherapistId;
            TherapistName = UserData.TherapistName;
            // Assigning local time through the setter also records the local offset.
            TimeStampUtc = DateTime.Now;
            IsDraft = true;
            IsDirty = false;
            IsNew = true;
        }

        public DailyNoteViewModel(Guid NoteId, Guid StudentCaseId, Guid TherapistId, String TherapistName, DateTime TimeStamp, double TimeStampOffset, String Title, String Body, bool IsDraft)
        {
            this.NoteId = NoteId;
            this.StudentCaseId = StudentCaseId;
            this.TherapistId = TherapistId;
            // Writes the field directly, so the stored UTC time and offset are kept as loaded
            // instead of being recomputed.
            this._timeStampUtc = TimeStamp;
            this.TimeStampOffset = TimeStampOffset;
            this.TherapistName = TherapistName;
            this._title = Title;
            this._body = Body;
            this.IsDraft = IsDraft;
            this.IsDirty = false;
            this.IsNew = false;
        }

        public bool IsDirty { get; set; }

        public Guid NoteId { get; set; }

        public Guid StudentCaseId { get; set; }

        public DateTime TimeStampUtc
        {
            get { return _timeStampUtc; }
            set
            {
                // DateTime subtraction ignores Kind, so the offset is local minus UTC. For
                // example, 10:00 local at UTC-5 stores 15:00 with offset -300, and LocalTime adds
                // -300 minutes to give back 10:00.
                _timeStampUtc = value.ToUniversalTime();
                TimeStampOffset = (value - _timeStampUtc.ToUniversalTime()).TotalMinutes;
            }
        }

        public double TimeStampOffset { get; set; }

        public String Title
        {
            get { return _title; }
            set
            {
                if (_title == value)
                    return;

                //Ignore overly long titles - prefer a case where there's no text in the entry box than one where we silently disregard new characters after MAX_TITLE_CHARS
                if(value.Length <= MAX_TITLE_CHARS)
                {
                    _title = value;
                    IsDirty = true;
                }
                
                OnPropertyChanged();
                OnPropertyChanged("TitleCharactersLeft");
            }
        }

        public String Body
        {
            get { return _body; }
            set
            {
                if (_body == value)
                    return;

                // Unlike Title, Body raises no change notification and has no length limit.
                _body = value;
                IsDirty = true;
            }
        }

        public Guid TherapistId { get; set; }
        public String TherapistName { get; set; }

        public String TherapistNameReversed { get { return ReverseName(TherapistName); } }

        private static String ReverseName(String Name)
        {
            String output = Name;
            // For example, "First Last" becomes "Last, First". A single word or a name with three
            // or more parts is returned unchanged, and null or empty passes through.
            if (!String.IsNullOrEmpty(output))
            {
                //get the parts of the full name before reversing
                String[] names = output.Split(' ');
                //require a 2-part name to reverse
                if (names.Length == 2)
                {
                    output = names[1] + ", " + names[0];
                }
            }

            return output;
        }

        /// <summary>
        /// Whether the note is a draft or has been published.
        /// </summary>
        public bool IsDraft { get; set; }

        /// <summary>
        /// Whether the note has been saved yet.
        /// </summary>
        public bool IsNew { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// The time the note was written or last saved in the local time zone.
        /// </summary>
        public DateTime LocalTime { get { return TimeStampUtc.AddMinutes(TimeStampOffset); } }

        /// <summary>
        /// The time the note was written or last saved in the form of a string with the time zone stripped
        /// and the time appended.
        /// </summary>

        public String LocalTimeForDisplay { get { return LocalTime.ToString("M/d/yyyy 'at' h:mm tt"); } }

        public String StatusString { get { return IsDraft ? "Draft" : ""; } }

        public int TitleCharactersLeft
        {
            get
            {
                if(Title == null)
                {
                    return MAX_TITLE_CHARS;
                }

                int charsLeft = MAX_TITLE_CHARS - Title.Length;
                // Clamped at zero. A stored title over 75 characters, which the constructor can
                // load, reports 0 rather than a negative count.
                return charsLeft >= 0 ? charsLeft : 0;
            }
        }

        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                // The three derived display properties depend only on IsSelected, so each change
                // notifies all three.
                this._isSelected = value;
                OnPropertyChanged("HighlightColor");
                OnPropertyChanged("FontWeight");
                OnPropertyChanged("StatusFontWeight");
            }
        }

        public System.Drawing.Color HighlightColor
        {
            get
            {
                if (IsSelected)
                {
                    return System.Drawing.Color.FromArgb(82 , 163, 0); // Highlight color
                }
                return System.Drawing.Color.White;
            }
        }

        public FontAttributes FontWeight
        {
            get
            {
                if (IsSelected)
                {
                    return FontAttributes.Bold;
                }
                return FontAttributes.None;
            }
        }

        public FontAttributes StatusFontWeight
        {
            get
            {
                if (IsSelected)
                {
                    return FontAttributes.Italic | FontAttributes.Bold;
                }
                return FontAttributes.Italic;
            }
        }

        public void Publish()
        {
            DailyNoteViewModel model = this;

            // Resetting TimeStampUtc refreshes the offset. The repository receives DateTime.UtcNow
            // rather than the stored TimeStampUtc.
            model.TimeStampUtc = DateTime.Now;
            unitOfWork.NoteRepository.Publish(model.NoteId, model.StudentCaseId, model.Title, model.Body, model.TherapistId,
                model.TherapistName, DateTime.UtcNow, model.TimeStampOffset);
        }

        public void Save()
        {
            DailyNoteViewModel model = this;

            model.TimeStampUtc = DateTime.Now;
            if (model.IsNew)
            {
                // IsNew is cleared before the draft is created, so every later Save updates the
                // existing draft.
                model.IsNew = false;
                unitOfWork.NoteRepository.CreateDraft(model.NoteId, model.StudentCaseId, model.Title, model.Body, model.TherapistId,
                    model.TherapistName, model.TimeStampOffset);
            }
            else
            {
                unitOfWork.NoteRepository.UpdateDraft(model.NoteId, model.Title, model.Body, model.TimeStampOffset);
            }
        }
    }
}
