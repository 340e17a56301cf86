/*
 * Holds one persisted target's settings and running counters, and turns each recorded response
 * into a raw data record. Most Record methods follow the same path: bump TrialCount, run
 * SetBaselineAndMaintenance for the session kind, set LastResponse to a display string, then
 * return a new record stamped with TargetId and the caller's ids and timestamps. RecordAccuracy
 * also runs the prompt-delay and weighting steps, and the weighting counter feeds Weight. The
 * Guid-array properties parse comma-separated string columns. Properties marked IgnoreAttribute
 * are computed or in-memory only and are not mapped to table columns.
 */
namespace QuadeVio.Catalyst.Domain
{
    using QuadeVio.Catalyst.Domain.RawData;
    using QuadeVio.Catalyst.Domain.Services;
    using QuadeVio.Catalyst.Enums;
    using QuadeVio.Catalyst.Interfaces;
    using SQLite;
    using System;
    using System.Linq;

    public class Target: Entity<Target>, IWeighted
    {
        public Target()
        {
        }

        [PrimaryKeyAttribute]
        public Guid TargetId { get; set; }
        /// <summary>
        /// StudentCaseId, TargetKind and Status carry the same index name, Index1, so sqlite-net
        /// builds one multi-column index over them rather than three separate ones.
        /// </summary>
        [IndexedAttribute(Name= "Index1", Order=0)]
        public Guid StudentCaseId { get; set; }
        [IndexedAttribute(Name= "Index1", Order=0)]
        public int TargetKind { get; set; }
        public int? DurationInSeconds { get; set; }
        [IndexedAttribute(Name= "Index1", Order=0)]
        public int Status { get; set; }
        /// <summary>
        /// LastMaintenanceRecordedDate and MaintenanceInterval share the index name IDX_Maintenance
        /// and so form one combined index; the date is written by SetBaselineAndMaintenance during
        /// Maintenance sessions.
        /// </summary>
        [IndexedAttribute(Name="IDX_Maintenance", Order = 1)]
        public DateTime? LastMaintenanceRecordedDate { get; set; }
        public string ProgramName { get; set; }
        public string SD { get; set; }
        [IndexedAttribute]
        public string Name { get; set; }
        public string Notes { get; set; }
        public string HTMLNotes { get; set; }
        public string ProgramInstructions { get; set; }
        [IndexedAttribute(Name="IDX_Maintenance", Order =1)]
        public int? MaintenanceInterval { get; set; }
        public string MaintenanceLevelName { get; set; }
        [IndexedAttribute]
        public Guid? MaintainenceLevelId { get; set; }
        [IndexedAttribute]
        public bool IsDeleted { get; set; }
        public int? DesiredTrials { get; set; }
        public bool GroupTeaching { get; set; }
        /// <summary>
        /// Set only inside this class, and its format depends on the recording method, for example
        /// a prompt abbreviation, "45 Seconds", a quantity or a short local time.
        /// </summary>
        public string LastResponse { get; private set; }
        /// <summary>
        /// Changed only in SetPromptDelay, in steps of the student's DelayInterval, and kept
        /// between 0 and the student's MaxDelay.
        /// </summary>
        public int CurrentPromptDelay { get; set; }
        /// <summary>
        /// Incremented by every recording method called with a Baseline session kind.
        /// </summary>
        public int CurrentBaselineCount { get; set; }
        public string PromptCodes { get; set; }
        public int? MaxThreshold { get; set; }
        public int? ObserveDuration { get; set; }
        public int? RecordDuration { get; set; }
        public int? PopupDuration { get; set; }
        public string SubTargetIds { get; set; }
        public Guid? IntervalScheduleId { get; set; }
        public short? FrequencySortOrder { get; set; }
        public Guid? IndependentPromptCode { get; set; }
        public long? PromptScheduleId { get; set; }
        public string ErrorlessPrompts { get; set; }
        public bool OnHold { get; set; }
        public DateTime ClosedDate { get; set; }

        [IgnoreAttribute]
        public Guid[] SubTargetsArray
        {
            // Splits SubTargetIds on commas and parses each piece. Null or empty gives an empty
            // array, while a malformed piece, including the empty piece left by a trailing comma,
            // makes Guid.Parse throw FormatException.
            get
            {
                if (!string.IsNullOrEmpty(SubTargetIds))
                {
                    return SubTargetIds.Split(',').Select(Guid.Parse).ToArray();
                }
                return new Guid[0];
            }
        }

        [IgnoreAttribute]
        public Guid[] PromptCodeArray
        {
            // Same parsing as SubTargetsArray, applied to PromptCodes.
            get
            {
                if (PromptCodes == null) return new Guid[0];
                if (string.IsNullOrEmpty(PromptCodes)) return new Guid[0];
                return PromptCodes.Split(',').Select(Guid.Parse).ToArray();              
            }
        }

        [IgnoreAttribute]
        public double Weight
        {
            // Remaining trials (DesiredTrials, or 5 when unset, minus TrialCount, floored at 1)
            // plus IncorrectTrialWeight, with the total floored at 1. Example: DesiredTrials null,
            // TrialCount 3 and IncorrectTrialWeight 4 give 2 + 4 = 6; TrialCount 7 and
            // IncorrectTrialWeight -3 give 1 - 3 = -2, which is returned as 1.
            get
            {
                var remainingTrials = (DesiredTrials??5) - TrialCount;
                if (remainingTrials < 1) remainingTrials = 1;
                var weight = remainingTrials + IncorrectTrialWeight;
                return weight < 1 ? 1 : weight;
            }
        }

        /// <summary>
        /// SetWight raises this by 2 for each non-independent response and lowers it by 1 for each
        /// independent one. It has no bounds of its own and may go negative, which Weight absorbs
        /// by flooring.
        /// </summary>
        [QuadeVio.Catalyst.Attributes.DontOverwriteFromServer]
        public int IncorrectTrialWeight { get; set; }
        /// <summary>
        /// Streak counters used only by SetPromptDelay, reset to zero whenever the delay changes,
        /// and left untouched while the student has prompt delays turned off.
        /// </summary>
        [QuadeVio.Catalyst.Attributes.DontOverwriteFromServer]
        public int CorrectInARow { get; set; }
        [QuadeVio.Catalyst.Attributes.DontOverwriteFromServer]
        public int InCorrectInARow { get; set; }
        [QuadeVio.Catalyst.Attributes.DontOverwriteFromServer]
        public int TotalInARow { get; set; }
        /// <summary>
        /// Cleared when data is recorded in a Maintenance session; nothing in this class sets it
        /// back to true.
        /// </summary>
        [QuadeVio.Catalyst.Attributes.DontOverwriteFromServer]
        public bool CanCollectMaintenance { get; set; }

        /// <summary>
        /// Raised and lowered together with TrialCount by IncreaseFrequency and DecreaseFrequency,
        /// and zeroed by ResetRateData and RecordFluency.
        /// </summary>
        [QuadeVio.Catalyst.Attributes.DontOverwriteFromServer]
        public int FrequencyCount { get; set; }
        [QuadeVio.Catalyst.Attributes.DontOverwriteFromServer]
        public bool ZeroedOutToday { get; set; }

        /// <summary>
        /// Cleared by HandleDuration and RecordFluency once the timed value is recorded; nothing in
        /// this class sets them.
        /// </summary>
        [QuadeVio.Catalyst.Attributes.DontOverwriteFromServer]
        public DateTime? DurationStartTime { get; set; }
        [QuadeVio.Catalyst.Attributes.DontOverwriteFromServer]
        public DateTime? DurationEndTime { get; set; }

        /// <summary>
        /// Incremented by every recording method and by IncreaseFrequency, except RecordAnecdote
        /// when increaseTrialCount is false. Decremented by UndoData and DecreaseFrequency, and
        /// DecreaseFrequency floors it at zero.
        /// </summary>
        [QuadeVio.Catalyst.Attributes.DontOverwriteFromServer]
        public virtual int TrialCount { get; set; }

        [IgnoreAttribute]
        public PromptCode SelectedPromptCode { get; set; }

        /// <summary>
        /// Chooses the target trial count by status, then passes it to ThermometerCompletion
        /// together with TrialCount. Mastered uses 1, Baseline uses the caller's
        /// baselineDesiredTrials, and any other status uses DesiredTrials, or 5 when unset.
        /// </summary>
        public int ThermometerValue(int baselineDesiredTrials)
        {
            var thermometer = new ThermometerCompletion();
            var desTrials = DesiredTrials ?? 5;
            if (Status == (int)TargetStatus.Mastered)
            {
                desTrials = 1;
            }
            if (Status == (int)TargetStatus.Baseline)
            {
                desTrials = baselineDesiredTrials;
            }

            return thermometer.CompletionValue(TrialCount, desTrials);
        }

        /// <summary>
        /// Steps run in a fixed order: the trial is counted and session bookkeeping done first,
        /// then the prompt delay and weight are updated from independentResponse, and finally
        /// LastResponse takes the abbreviation. The TargetData is only built and returned here.
        /// </summary>
        public TargetData RecordAccuracy(bool independentResponse, SessionKind sessionKind, string abbreviation, Guid promptCodeId, Guid therapistId, Guid targetDataId, Guid? locationId, DateTime timeStamp, double timeStampOffset, Student student)
        {
            TrialCount++;
            SetBaselineAndMaintenance(sessionKind);
            SetPromptDelay(independentResponse, student);
            SetWight(independentResponse);
            LastResponse = abbreviation;

            return new TargetData
            {
                TargetId = TargetId,
                TargetDataId = targetDataId,
                IndependentResponse = independentResponse,
                PromptCodeAbbrev = abbreviation,
                PromptCodeId = promptCodeId,
                SessionKind = (int)sessionKind,
                LocationId = locationId,
                TherapistId = therapistId,
                TimeStampUtc = timeStamp,
                TimeStampOffset = timeStampOffset
            };
        }

        /// <summary>
        /// An independent response lowers IncorrectTrialWeight by 1 and any other response raises
        /// it by 2, so in Weight one error outweighs two independent answers.
        /// </summary>
        private void SetWight(bool independentResponse)
        {
            if (independentResponse)
            {
                IncorrectTrialWeight--;
            }
            else
            {
                IncorrectTrialWeight += 2;    
            }
        }

        private void SetPromptDelay(bool independentResponse, Student student)
        {
            // Returns before touching any counter when the student does not use prompt delays.
            if (!student.UsePromptDelays)
            {
                return;
            }
            TotalInARow++;
            if (independentResponse)
            {
                CorrectInARow++;
                InCorrectInARow = 0;
            }
            else
            {
                InCorrectInARow++;
                CorrectInARow = 0;
            }

            // When AdvanceDelayCorrectOnly is false, the first step up from zero delay comes after
            // AdvanceDelayAfter responses of any kind. Once the delay is above zero, or when that
            // flag is set, only the streak rules below apply.
            if (!student.AdvanceDelayCorrectOnly && (TotalInARow >= student.AdvanceDelayAfter && CurrentPromptDelay == 0))
            {
                CurrentPromptDelay += student.DelayInterval;
                CorrectInARow = 0;
                InCorrectInARow = 0;
                TotalInARow = 0;
            }
            else
            {
                // A correct streak of AdvanceDelayAfter lengthens the delay and an incorrect
                // streak of RegressDelayAfter shortens it, and each resets all three counters.
                // Example: with AdvanceDelayAfter 3, DelayInterval 2 and a current delay of 2, a
                // third independent response in a row raises the delay to 4.
                if (CorrectInARow >= student.AdvanceDelayAfter)
                {
                    CurrentPromptDelay += student.DelayInterval;
                    CorrectInARow = 0;
                    InCorrectInARow = 0;
                    TotalInARow = 0;
                }

                if (InCorrectInARow >= student.RegressDelayAfter)
                {
                    CurrentPromptDelay -= student.DelayInterval;
                    CorrectInARow = 0;
                    InCorrectInARow = 0;
                    TotalInARow = 0;
                }
            }

            // Clamps the result to the range 0 to MaxDelay after either branch, so a regression at
            // 0 stays at 0 and an advance past MaxDelay stops at MaxDelay.
            if (CurrentPromptDelay < 0)
                CurrentPromptDelay = 0;

            if (CurrentPromptDelay > student.MaxDelay)
                CurrentPromptDelay = student.MaxDelay;
        }

        /// <summary>
        /// Only the Maintenance and Baseline session kinds change state; any other kind leaves
        /// these fields as they are.
        /// </summary>
        private void SetBaselineAndMaintenance(SessionKind sessionKind)
        {
            // NEVER REMOVE THE IF STATEMENTS.  IT LOGICALLY MESSES UPDATES UP IN THE PORTAL
            // ON THIS INHERITED PROPERTY
            if (sessionKind == SessionKind.Maintenance)
            {
                // DateTime.Now gives local device time, unlike the UTC timestamps passed into the
                // record methods.
                LastMaintenanceRecordedDate = DateTime.Now;
                CanCollectMaintenance = false;
            }

            if (sessionKind == SessionKind.Baseline)
            {
                CurrentBaselineCount++;
            }
        }

        /// <summary>
        /// Counts a trial like the other recorders and returns a TargetDurationData built from the
        /// given seconds; this target's own DurationInSeconds is not changed.
        /// </summary>
        public TargetDurationData HandleDuration(int durationInSeconds, SessionKind sessionKind, Guid therapistId, Guid targetDataId, Guid? locationId, DateTime timeStampUtc, double timeStampOffset)
        {
            TrialCount++;
            SetBaselineAndMaintenance(sessionKind);

            // These only temporarily exist on the mobile device. and shouldn't go up to the portal
            DurationStartTime = null;
            DurationEndTime = null;

            string durationFormatted;
            // Up to 60 seconds the text is in seconds; above that it is whole minutes by integer
            // division. So 60 gives "60 Seconds", both 61 and 119 give "1 Minutes", and 150 gives
            // "2 Minutes".
            if (durationInSeconds <= 60)
            {
                durationFormatted = durationInSeconds.ToString() + " Seconds";
            }
            else
            {
                var minutes = durationInSeconds/60;
                durationFormatted = minutes.ToString() + " Minutes";
            }

            LastResponse = durationFormatted;

            var result = new TargetDurationData();
            result.TargetId = TargetId;
            result.TargetDataId = targetDataId;
            result.TargetId = TargetId;
            result.DurationInSeconds = durationInSeconds;
            result.SessionKind = (int)sessionKind;
            result.LocationId = locationId;
            result.TherapistId = therapistId;
            result.TimeStampUtc = timeStampUtc;
            result.TimeStampOffset = timeStampOffset;

            return result;
        }

        /// <summary>
        /// Counts one occurrence in both FrequencyCount and TrialCount; unlike the Record methods
        /// it skips session bookkeeping and returns no record.
        /// </summary>
        public void IncreaseFrequency()
        {
            TrialCount++;
            FrequencyCount++;
        }

        public void DecreaseFrequency()
        {
            TrialCount--;
            FrequencyCount--;

            // Floors each counter at zero, so a decrease when nothing has been counted leaves both
            // at 0.
            if (FrequencyCount < 0)
                FrequencyCount = 0;

            if (TrialCount < 0)
                TrialCount = 0;
        }

        /// <summary>
        /// Counts the trial and does session bookkeeping, then packs the toileting flags and the
        /// optional duration into a ToiletData record.
        /// </summary>
        public ToiletData RecordToiletData(Guid targetDataId, Guid therapistId, Guid promptCodeId, Guid? locationId, string abbreviation, SessionKind sessionKind, DateTime timestamp, double timeStampOffset, int? duration, bool bmOn, bool bmOff, bool uriOn, bool uriOff, bool noVoid)
        {
            TrialCount++;
            SetBaselineAndMaintenance(sessionKind);

            var result = new ToiletData
            {
                TargetDataId = targetDataId,
                TargetId = TargetId,
                TherapistId = therapistId,
                PromptCodeId = promptCodeId,
                Abbreviation = abbreviation,
                LocationId = locationId,
                SessionKind = (int)sessionKind,
                Duration = duration,
                TimeStampUtc = timestamp,
                TimeStampOffset = timeStampOffset,
                BmOn = bmOn,
                BmOff = bmOff,
                UriOn = uriOn,
                UriOff = uriOff,
                NoVoid = noVoid
            };

            // LastResponse is set only after the record exists, because the time text is read back
            // from that record.
            LastResponse = result.LocalTime.ToString("t"); // short form time
            return result;
        }

        public TargetEchoicData RecordEchoicData(Guid dataId, SessionKind sessionKind, float? volume, float? articulation, float? intonation, float? speed, float? rhythm, Guid therapistId, Guid? locationId, DateTime timeStampUtc, double timeStampOffset)
        {
            TrialCount++;
            SetBaselineAndMaintenance(sessionKind);

            // Adds one labelled part for each score supplied, in the fixed order volume,
            // articulation, intonation (labelled Tone), speed, rhythm, and joins the parts with
            // commas. For example, volume 3 and speed 2 give "Volume: 3, Speed: 2", and no scores
            // give an empty string.
            var tempList = new System.Collections.Generic.List<string>();
            if (volume.HasValue)
            {
                tempList.Add("Volume: " + volume);
            }
            if (articulation.HasValue)
            {
                tempList.Add("Articulation: " + articulation);
            }
            if (intonation.HasValue)
            {
                tempList.Add("Tone: " + intonation);
            }
            if (speed.HasValue)
            {
                tempList.Add("Speed: " + speed);
            }
            if (rhythm.HasValue)
            {
                tempList.Add("Rhythm: " + rhythm);
            }

            LastResponse = string.Join(", ", tempList);

            return new TargetEchoicData
            {
                TargetId = TargetId,
                TargetDataId = dataId,
                Articulation = articulation,
                Intonation = intonation,
                Volume = volume,
                Speed = speed,
                Rhythm = rhythm,
                SessionKind = (int)sessionKind,
                LocationId = locationId,
                TherapistId = therapistId,
                TimeStampUtc = timeStampUtc,
                TimeStampOffset = timeStampOffset
            };
        }

        /// <summary>
        /// Counts the trial and does session bookkeeping only; no record is built and LastResponse
        /// is unchanged.
        /// </summary>
        public void RecordTAData(SessionKind sessionKind)
        {
            TrialCount++;
            SetBaselineAndMaintenance(sessionKind);
        }

        /// <summary>
        /// Same bookkeeping as RecordTAData, with no record built.
        /// </summary>
        public void RecordConditionalDiscriminationData(SessionKind sessionKind)
        {
            TrialCount++;
            SetBaselineAndMaintenance(sessionKind);
        }

        /// <summary>
        /// Takes back one trial count only; the streak counters, IncorrectTrialWeight,
        /// FrequencyCount and LastResponse keep their values.
        /// </summary>
        public void UndoData()
        {
            TrialCount--;
        }

        /// <summary>
        /// Zeroes FrequencyCount but leaves TrialCount, so the trials already counted by
        /// IncreaseFrequency remain.
        /// </summary>
        public void ResetRateData()
        {
            FrequencyCount = 0;
        }

        /// <summary>
        /// Clears FrequencyCount and the duration times before bookkeeping, then returns a record
        /// whose TimeStampUtc and TimeStamp are both set to timeStampUtc.
        /// </summary>
        public TargetFluencyData RecordFluency(int durationInSeconds, int count, SessionKind sessionKind, Guid therapistId, Guid targetDataId, Guid? locationId, DateTime timeStampUtc, double timeStampOffset)
        {
            TrialCount++;
            FrequencyCount = 0; // The frequency behavior is not tied to fluency as well.
            DurationStartTime = null;
            DurationEndTime = null;

            SetBaselineAndMaintenance(sessionKind);

            // Uses the same seconds-or-minutes text as HandleDuration.
            string durationFormatted;
            if (durationInSeconds <= 60)
            {
                durationFormatted = durationInSeconds.ToString() + " Seconds";
            }
            else
            {
                var minutes = durationInSeconds / 60;
                durationFormatted = minutes.ToString() + " Minutes";
            }

            // Example: a count of 12 over 150 seconds gives "12 reponses in 2 Minutes".
            LastResponse = count.ToString() + " reponses in " + durationFormatted;

            return new TargetFluencyData
            {
                TargetId = TargetId,
                TargetDataId = targetDataId,
                DurationInSeconds = durationInSeconds,
                SessionKind = (int)sessionKind,
                LocationId = locationId,
                TherapistId = therapistId,
                TimeStampUtc = timeStampUtc,
                TimeStampOffset = timeStampOffset,
                TimeStamp = timeStampUtc,
                Count = count
            };
        }

        public TargetQuantityData RecordQuantity(int quantity, SessionKind sessionKind, Guid therapistId, Guid targetDataId, Guid? locationId, DateTime timeStampUtc, double timeStampOffset)
        {
            TrialCount++;
            SetBaselineAndMaintenance(sessionKind);

            // LastResponse is just the quantity as text, for example "7".
            LastResponse = quantity.ToString();

            return new TargetQuantityData()
            {
                TargetId = TargetId,
                TargetDataId = targetDataId,
                Quantity = quantity,
                SessionKind = (int)sessionKind,
                LocationId = locationId,
                TherapistId = therapistId,
                TimeStampUtc = timeStampUtc,
                TimeStampOffset = timeStampOffset
            };
        }

        /// <summary>
        /// The trial is counted only when increaseTrialCount is true, but session bookkeeping runs
        /// either way and LastResponse is left unchanged.
        /// </summary>
        public TargetAnecdoteData RecordAnecdote(string text, SessionKind sessionKind, Guid therapistId, Guid targetDataId, Guid? locationId, DateTime timeStampUtc, double timeStampOffset, bool increaseTrialCount)
        {
            if (increaseTrialCount)
                TrialCount++;

            SetBaselineAndMaintenance(sessionKind);

            return new TargetAnecdoteData()
            {
                TargetId = TargetId,
                TargetDataId = targetDataId,
                Text = text,
                SessionKind = (int)sessionKind,
                LocationId = locationId,
                TherapistId = therapistId,
                TimeStampUtc = timeStampUtc,
                TimeStampOffset = timeStampOffset
            };
        }

        /// <summary>
        /// Builds a note for this target without touching any counter. The therapist id goes into
        /// PortalUserId, and the TargetNote setter converts a local-kind timestamp to UTC.
        /// </summary>
        public TargetNote AddTargetNote(Guid targetNoteId, string text, Guid therapistId, Guid? locationId, DateTime timeStampUtc, double timeStampOffset)
        {
            TargetNote note = new TargetNote();
            note.TargetNoteId = targetNoteId;
            note.TargetId = TargetId;
            note.Text = text;
            note.LocationId = locationId;
            note.PortalUserId = therapistId;
            note.TimeStampUtc = timeStampUtc;
            note.TimeStampOffset = timeStampOffset;
            return note;
        }
    }
}
