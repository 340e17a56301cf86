/*
 * Describes a behavior tracked for a student case and stored as a SQLite row keyed by Id. The
 * running frequency count and the duration start and stop times are local state.
 * IncrementFrequency, DecrementFrequency and ClearFrequency change only the count. The Record
 * methods leave the behavior unchanged and return new rate, duration or momentary data objects
 * stamped with this behavior's Id and the caller's ids and timestamps.
 */
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain.RawData;
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class Behavior : Entity<Behavior>, IBehaviorEventItem
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        [Indexed]
        public Guid StudentCaseId { get; set; }

        public string Name { get; set; }

        public int DataType { get; set; }

        [MaxLength(2000)]
        public string Definition { get; set; }

        /// <summary>
        /// Selected, IsDisabled and IsExibitingBehavior carry the Ignore attribute, so they exist
        /// only in memory and are not saved to SQLite.
        /// </summary>
        [Ignore]
        public bool Selected { get; set; }

        [Ignore]
        public bool IsDisabled { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }

        public bool Archived { get; set; }

        public int? FrequencySortOrder { get; set; }

        /// <summary>
        /// Running tally for frequency recording. It starts at zero and goes up or down by one per
        /// call, and ClearFrequency sets it back to zero.
        /// </summary>
        [Attributes.DontOverwriteFromServer]
        public int FrequencyCount { get; set; }

        [Attributes.DontOverwriteFromServer]
        public DateTime? DurationStartTime { get; set; }

        [Attributes.DontOverwriteFromServer]
        public DateTime? DurationStopTime { get; set; }

        [Ignore]
        public bool? IsExibitingBehavior { get; set; }

        public void IncrementFrequency()
        {
            this.FrequencyCount++;
        }

        public void DecrementFrequency()
        {
            // Stops the count from going negative: from 1 the call leaves 0, and a further call
            // throws instead of producing -1.
            if (this.FrequencyCount == 0)
            {
                throw new InvalidOperationException("Can not decrease into the negatives");
            }
            this.FrequencyCount--;
        }

        /// <summary>
        /// Each Record method only builds a data object, so the caller must store it. The caller
        /// supplies dataId, so repeated calls with the same id yield records sharing one key.
        /// </summary>
        public BehaviorDurationData RecordDuration(int durationInSeconds, Guid therapistId, Guid dataId, Guid? locationId, DateTime timeStampUtc, double timeStampOffset)
        {
            return new BehaviorDurationData
            {
                BehaviorId = this.Id,
                Id = dataId,
                DurationInSeconds = durationInSeconds,
                LocationId = locationId,
                TherapistId = therapistId,
                TimeStampUtc = timeStampUtc,
                TimeStampOffset = timeStampOffset
            };
        }

        public BehaviorMomentaryData RecordMomentary(Guid dataId, Guid therapistId, Guid? locationId, DateTime timeStampUtc, double timeStampOffset, bool isExibitingBehavior)
        {
            return new BehaviorMomentaryData
            {
                BehaviorId = this.Id,
                Id = dataId,
                IsExibitingBehavior = isExibitingBehavior,
                LocationId = locationId,
                TherapistId = therapistId,
                TimeStampUtc = timeStampUtc,
                TimeStampOffset = timeStampOffset
            };
        }

        /// <summary>
        /// Resets the tally to zero whatever its value, so it never throws as DecrementFrequency
        /// can.
        /// </summary>
        public void ClearFrequency()
        {
            this.FrequencyCount = 0;
        }

        /// <summary>
        /// Count and duration are copied as given. The method does not read FrequencyCount, so the
        /// caller passes the tally it wants recorded.
        /// </summary>
        public BehaviorRateData RecordRate(int count, int durationInSeconds, Guid therapistId, Guid dataId, Guid? locationId, DateTime timeStampUtc, double timeStampOffset)
        {
            return new BehaviorRateData
            {
                BehaviorId = this.Id,
                Id = dataId,
                Count = count,
                DurationInSeconds = durationInSeconds,
                LocationId = locationId,
                TherapistId = therapistId,
                TimeStampUtc = timeStampUtc,
                TimeStampOffset = timeStampOffset
            };
        }
    }
}
