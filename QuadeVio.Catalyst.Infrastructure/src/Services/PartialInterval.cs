/*
 * Drives one partial-interval session per student case or interval schedule through static
 * methods. Every change, from start and stop to toggling a behavior, cancelling and saving, is
 * written as a command to the command log with the current user's portal user and organization
 * ids. Queries and most change methods then read the session back from AppSingleton.Repository
 * through GetSession. Saving walks every interval up to the current one and logs an existing or
 * backfilled record for each behavior or target, and only after that logs the saved mark.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public static class PartialInterval
    {
        /// <summary>
        /// Returns false when no session exists for the case; otherwise returns the session's own
        /// IsRunning flag.
        /// </summary>
        public static bool IsRunning(Guid studentCaseId)
        {
            var partialIntervalSession = GetSession(studentCaseId);
            return partialIntervalSession == null ? false : partialIntervalSession.IsRunning;
        }

        /// <summary>
        /// Returns true only for an existing session that is not running and has a StopTime. A
        /// missing session, a running one, or a stopped one without a StopTime all give false.
        /// </summary>
        public static bool IsStopped(Guid studentCaseId)
        {
            var partialIntervalSession = GetSession(studentCaseId);

            if (partialIntervalSession == null)
            {
                return false;
            }
            else
            {
                if (partialIntervalSession.IsRunning)
                {
                    return false;
                }

                if (partialIntervalSession.StopTime.HasValue)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the current session.
        /// </summary>
        /// <returns>The session.</returns>
        public static PartialIntervalSession GetSession(Guid studentCaseId)
        {
            // The Stop and Cancel overloads pass either a student case id or an interval schedule
            // id here, so the lookup is keyed by whichever Guid the caller holds.
            return AppSingleton.Repository.GetPartialIntervalSession(studentCaseId);
        }

        /// <summary>
        /// Starts the Partial Interval Session.
        /// </summary>
        /// <returns>The session.</returns>
        public static PartialIntervalSession Start(Student student)
        {
            // Uses the student's PartialIntervalInSeconds as the observe interval and
            // PartialIntervalRecordSeconds as the record interval.
            return Start(student.StudentCaseId, student.PartialIntervalInSeconds, student.PartialIntervalRecordSeconds);
        }
        public static PartialIntervalSession Start(Guid id, int observeInterval, int recordInterval)
        {
            // The start is only logged as a command stamped with the current user's ids. The
            // session returned is whatever the repository holds once that command has been logged.
            Syncing.CommandLogService.Instance.AddToCommandLog(new StartPartialInterval(id, observeInterval,recordInterval), TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
            return GetSession(id);
        }

        /// <summary>
        /// Stops the Partial Interval session.
        /// </summary>
        /// <returns>The session.</returns>
        public static PartialIntervalSession Stop(Student student)
        {
            // A session must already exist for the case, because a null result would throw when
            // its SessionId is read.
            var session = GetSession(student.StudentCaseId);
            Syncing.CommandLogService.Instance.AddToCommandLog(new StopPartialInterval(session.SessionId), TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
            return GetSession(student.StudentCaseId);
        }

        public static PartialIntervalSession Stop(IntervalSchedule schedule)
        {
            // Finds the session by the schedule id rather than by a student case id.
            var session = GetSession(schedule.IntervalScheduleId);
            Syncing.CommandLogService.Instance.AddToCommandLog(new StopPartialInterval(session.SessionId), TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
            return GetSession(schedule.IntervalScheduleId);
        }

        /// <summary>
        /// Cancel the Partial Interval Session.
        /// </summary>
        /// <returns>The null.</returns>
        public static PartialIntervalSession Cancel(Student student)
        {
            // Always returns null after logging the cancel command. The session must exist, or
            // reading SessionId throws.
            var cancel = new CancelAndClearPartialInterval(GetSession(student.StudentCaseId).SessionId);
            Syncing.CommandLogService.Instance.AddToCommandLog(cancel, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
            return null;
        }

        public static PartialIntervalSession Cancel(IntervalSchedule intervalSchedule)
        {
            var cancel = new CancelAndClearPartialInterval(GetSession(intervalSchedule.IntervalScheduleId).SessionId);
            Syncing.CommandLogService.Instance.AddToCommandLog(cancel, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
            return null;
        }

        public static PartialIntervalSession ToggleBehaviorForInterval(Guid studentCaseId, Guid behaviorId, Guid therapistId)
        {
            var session = GetSession(studentCaseId);
            // The toggle is tied to the session's current interval number, so the behavior is
            // always toggled in the interval open at the time of the call, never in an earlier
            // one.
            Syncing.CommandLogService.Instance.AddToCommandLog(new TogglePartialIntervalBehavior(session.SessionId, behaviorId, therapistId, session.CurrentInterval.IntervalNumber), TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
            return GetSession(studentCaseId);
        }

        public static PartialIntervalSession Save(Student student, Guid therapistId, List<Behavior> behaviors)
        {
            var session = GetSession(student.StudentCaseId);


            // Walks intervals 1 through the current interval inclusive for every behavior and logs
            // one record per pair. For example, current interval 3 with two behaviors gives six
            // RecordPartialInterval commands, followed by one save mark.
            for (int i = 1; i <= session.CurrentInterval.IntervalNumber; i++)
            {
                foreach (var behavior in behaviors)
                {
                    var data = session.SessionData.FirstOrDefault(x => x.BehaviorId == behavior.Id && x.IntervalNumber == i && x.SessionId == session.SessionId);
                    var targetDate = session.GetDateForInterval(i);
                    // A missing entry is backfilled as not exhibited, attributed to the
                    // therapistId argument and dated from the session's interval timing. Existing
                    // entries keep their own therapist, timestamp and flag.
                    if (data == null)
                    {
                        // A missing start or stop time falls back to the current UTC time.
                        Syncing.CommandLogService.Instance.AddToCommandLog(new RecordPartialInterval(behavior.Id, therapistId, targetDate, false, i, session.SessionId, session.StartTime.GetValueOrDefault(DateTime.UtcNow), session.StopTime.GetValueOrDefault(DateTime.UtcNow), student.TimeZoneOffset), TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
                    }
                    else //not blank so just pass it in
                    {
                        Syncing.CommandLogService.Instance.AddToCommandLog(new RecordPartialInterval(behavior.Id, data.TherapistId, data.TimeStamp, data.DidExhibitBehavior, i, session.SessionId, session.StartTime.GetValueOrDefault(DateTime.UtcNow), session.StopTime.GetValueOrDefault(DateTime.UtcNow), student.TimeZoneOffset), TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
                    }
                }
            }

            // Logged only after every interval record, so the save mark follows them in the
            // command log. The method then returns null rather than the session.
            var save = new MarkPartialIntervalAsSaved(session.SessionId);
            Syncing.CommandLogService.Instance.AddToCommandLog(save, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
            return null;
        }

        public static PartialIntervalSession Save(Student student, IntervalSchedule schedule, Guid therapistId, IList<Target> targets)
        {
            var session = GetSession(schedule.IntervalScheduleId);

            //Backfill in observations that DID NOT HAPPEN
            //Loop through each behavior for the session getting the number of intervals for the session.
            //Missing behaviorIDs.

            var required = Math.Min(schedule.StopAfter ?? session.CurrentInterval.IntervalNumber, session.CurrentInterval.IntervalNumber);

            // The loop bound is capped by the schedule's StopAfter when it is set and smaller than
            // the current interval. StopAfter 3 with current interval 5 gives 3, StopAfter 10 with
            // current interval 4 gives 4, and no StopAfter gives the current interval.
            for (int currentInteral = 1; currentInteral <= required; currentInteral++)
            {
                //check if logically need to backfill on the object
                // that is being dropped
                foreach (var target in targets)
                {
                    //get the item we need to backfill
                    var data = session.SessionData.FirstOrDefault(x => x.BehaviorId == target.TargetId && x.IntervalNumber == currentInteral && x.SessionId == session.SessionId);
                    //figure out the date based on range set from start time
                    var targetDate = session.GetDateForInterval(currentInteral);
                    //if not in the dataset, you must fill it in
                    if (data == null)
                    {
                        // SpecifyKind only labels the start and stop times as UTC; it does not
                        // shift their values.
                        Syncing.CommandLogService.Instance.AddToCommandLog(new ScoreInterval(target.TargetId, therapistId, targetDate, false, currentInteral, session.SessionId,
                            DateTime.SpecifyKind(session.StartTime.GetValueOrDefault(DateTime.UtcNow), DateTimeKind.Utc), DateTime.SpecifyKind(session.StopTime.GetValueOrDefault(DateTime.UtcNow), DateTimeKind.Utc), student.TimeZoneOffset), TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
                    }
                    else //not blank so just pass it in
                    {
                        // Recorded observations pass through with their own therapist and
                        // DidExhibitBehavior flag, and their timestamp is labelled UTC the same
                        // way.
                        Syncing.CommandLogService.Instance.AddToCommandLog(new ScoreInterval(target.TargetId, data.TherapistId, DateTime.SpecifyKind(data.TimeStamp, DateTimeKind.Utc), data.DidExhibitBehavior, currentInteral, session.SessionId,
                          DateTime.SpecifyKind(session.StartTime.GetValueOrDefault(DateTime.UtcNow), DateTimeKind.Utc), DateTime.SpecifyKind(session.StopTime.GetValueOrDefault(DateTime.UtcNow), DateTimeKind.Utc), student.TimeZoneOffset), TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
                    }
                }
            }

            var save = new MarkPartialIntervalAsSaved(session.SessionId);
            Syncing.CommandLogService.Instance.AddToCommandLog(save, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);

            // Each target gets exactly one IncementTargetThermometer command per save, however
            // many intervals were scored, and these are logged after the save mark.
            foreach (var target in targets)
            {
                Syncing.CommandLogService.Instance.AddToCommandLog(new IncementTargetThermometer(target.TargetId), TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
            }

            return null;
        }
    }
}
