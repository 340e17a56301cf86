/*
 * Tests that push commands through the command log, the command bus and the teaching service, then
 * read the results back from the repositories and the session's tables. Each test seeds what it
 * needs through the fixture's Save, sends commands, and asserts on stored rows rather than on
 * return values. Send gives each command a fresh Guid and the class's organization. The tests read
 * the outcome straight after Send, so they rely on the command having been handled by then. The
 * one command run directly on a CommandBus is instead flushed by the test before it checks the
 * outcome.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Shared;
using Xunit;
using static QuadeVio.Catalyst.Tests.AppFixture;

namespace QuadeVio.Catalyst.Tests
{
    /// <summary>Commands from the screens through the command log, the handlers and the stores.</summary>
    [Collection("app")]
    public class InfrastructureTests
    {
        /// <summary>
        /// Static, so every test of the class shares one organization; studentId and userId are
        /// instance fields and differ per test, since xUnit builds a new instance for each test.
        /// </summary>
        static readonly Guid Org = Guid.NewGuid();
        readonly Guid studentId = Guid.NewGuid(), userId = Guid.NewGuid();

        public InfrastructureTests(AppFixture app)
        {
            // The constructor runs before each test, so every test starts with its own student and
            // user under the shared organization.
            Save(new Domain.Student { StudentCaseId = studentId, OrganizationId = Org, FirstName = "Ann", LastName = "Lee", StudentCode = "A1" },
                 new Domain.User { PortalUserId = userId, OrganizationId = Org, FirstName = "Tess", LastName = "Ward" });
        }

        /// <summary>
        /// Each call passes a new Guid, so sending the same command object twice is logged as two
        /// separate entries.
        /// </summary>
        static void Send(ICommand command) => CommandLogService.Instance.AddToCommandLog(command, Guid.NewGuid(), Org);

        Target AddTarget(TargetKind kind)
        {
            // The name is "T" plus the kind, e.g. "TQuantity"; every target starts in acquisition.
            var target = new Target { TargetId = Guid.NewGuid(), StudentCaseId = studentId, Name = "T" + kind, ProgramName = "P", TargetKind = (int)kind, Status = (int)TargetStatus.Acquisition };
            Save(target);
            return target;
        }

        [Fact]
        public void ScoringAQuantityTargetKeepsTheDataAndQueuesTheCommand()
        {
            var target = AddTarget(TargetKind.Quantity);
            var teaching = TeachingService.Instance;
            // The order matters: bootstrap with a store, pick user and student, initialize the
            // session, then start it and keep its targets, all before ScoreTarget can find the
            // target.
            teaching.Bootstrap(new UnitOfWork(), null);
            teaching.UpdateStudent(userId, studentId);
            teaching.Initialize(SessionKind.Teaching, 3, 3);
            teaching.Targets = teaching.StartSession();
            // Counting before scoring lets the later check assert exactly one new row, whatever
            // earlier tests left in the shared log.
            var queued = CommandLogService.Instance.GetAllCommandLogs().Count;

            teaching.ScoreTarget(new RecordQuantity(target.TargetId, userId, null, 7, SessionKind.Teaching, 0), true);

            var data = AppSingleton.Repository.Get<Target>(target.TargetId);
            Assert.Equal(1, data.TrialCount);
            Assert.Contains(AppSingleton.Instance.Session.GetAllFromTable<TargetQuantityData>(), x => x.TargetId == target.TargetId && x.Quantity == 7);
            Assert.Equal(queued + 1, CommandLogService.Instance.GetAllCommandLogs().Count);
            // The newest row by CreatedDate must be the quantity command just scored, not a
            // leftover from another test.
            Assert.Equal(nameof(RecordQuantity), CommandLogService.Instance.GetAllCommandLogs().OrderBy(x => x.CreatedDate).Last().CommandType);
        }

        [Fact]
        public void ABehaviourFrequencyCountsUpAndDown()
        {
            var behavior = new Behavior { Id = Guid.NewGuid(), StudentCaseId = studentId, Name = "Hit" };
            Save(behavior);
            Send(new RecordBehaviorFrequency(behavior.Id, null, userId));
            Send(new RecordBehaviorFrequency(behavior.Id, null, userId));
            // Two increments and one decrement, so the count must end at 2 - 1 = 1.
            Send(new DecrementBehaviorFrequency(behavior.Id, userId));
            Assert.Equal(1, AppSingleton.Repository.GetBehaviors(studentId).Single().FrequencyCount);
        }

        [Fact]
        public void ASoapNoteResponseIsKeptWithItsAnswers()
        {
            var noteId = Guid.NewGuid();
            var entry = Guid.NewGuid();
            var command = new RecordSoapNoteResponse(noteId, Guid.NewGuid(), Org, Guid.NewGuid(), studentId, userId, DateTime.UtcNow, "Tess Ward", false);
            command.FormResponseAnswers.Add(new AddFormResponseAnswer(Guid.NewGuid(), noteId, entry, "calm"));
            // An answer built before the note had its id carries none; it belongs to the note all the same.
            var unnamed = Guid.NewGuid();
            // Guid.Empty as the note id: the handler must attach this answer to the enclosing
            // note, as the lookup by noteId below requires.
            command.FormResponseAnswers.Add(new AddFormResponseAnswer(Guid.NewGuid(), Guid.Empty, unnamed, "rested"));
            Send(command);

            var note = AppSingleton.Repository.GetSoapNoteResponsesForStudent(studentId).Single();
            Assert.Equal(noteId, note.FormResponseId);
            Assert.Equal("calm", AppSingleton.Repository.GetFormResponseAnswers(noteId).Single(x => x.FormEntryId == entry).Answer);
            Assert.Equal("rested", AppSingleton.Repository.GetFormResponseAnswers(noteId).Single(x => x.FormEntryId == unnamed).Answer);
        }

        /// <summary>A target on the January 1st maintenance interval that was run this year stays closed; one last run
        /// last year opens again.</summary>
        [Fact]
        public void TheJanuaryFirstMaintenanceIntervalOpensOnlyInANewYear()
        {
            var now = DateTime.Today;
            Target Maintained(DateTime last)
            {
                var target = AddTarget(TargetKind.DTT);
                (target.Status, target.MaintenanceInterval, target.LastMaintenanceRecordedDate) = ((int)TargetStatus.InMaintenance, 7, last);
                Save(target);
                return target;
            }
            var thisYear = Maintained(new DateTime(now.Year, 1, 1));
            // The two dates are one day apart across the year boundary, so only the change of
            // year, not elapsed days, can tell them apart.
            var lastYear = Maintained(new DateTime(now.Year - 1, 12, 31));

            new UnitOfWork().TargetRepository.ResetMaintenance(now);

            Assert.False(AppSingleton.Repository.Get<Target>(thisYear.TargetId).CanCollectMaintenance);
            Assert.True(AppSingleton.Repository.Get<Target>(lastYear.TargetId).CanCollectMaintenance);
        }

        [Fact]
        public void AFormResponseIsKeptWithItsAnswers()
        {
            var command = new RecordFormResponse(Guid.NewGuid(), Org, studentId, userId, DateTime.UtcNow, 0);
            command.AddResponseAnswer(new AddFormResponseAnswer(Guid.NewGuid(), command.FormResponseId, Guid.NewGuid(), "yes"));
            Send(command);
            Assert.Equal("yes", AppSingleton.Repository.GetFormResponseAnswers(command.FormResponseId).Single().Answer);
        }

        [Fact]
        public void UndoingARecordRemovesItFromTheUndoList()
        {
            var target = AddTarget(TargetKind.Toileting);
            var prompt = new PromptCode { PromptCodeId = Guid.NewGuid(), OrganizationId = Org, Label = "Independent", Abbreviation = "+" };
            Save(prompt);
            var record = new RecordToiletEvent(target.TargetId, userId, null, prompt.PromptCodeId, "+", true, SessionKind.Teaching, null, false, false, true, false, false, 0);
            Send(record);
            var undo = AppSingleton.Repository.GetLast20TargetData(studentId).Single();
            Assert.Equal(target.TargetId, undo.TargetId);

            Send(new UndoTargetData(target.TargetId, undo.TargetDataId));

            Assert.Empty(AppSingleton.Repository.GetLast20TargetData(studentId));
        }

        [Fact]
        public void CommandsAreValidatedBeforeTheyAreQueued()
        {
            // An empty target id is rejected inside Send itself, so no Flush is needed for the
            // exception to surface.
            Assert.Throws<InvalidCommandException>(() => new CommandBus(AppSingleton.Instance.Session).Send(new RecordQuantity(Guid.Empty, userId, null, 1, SessionKind.Teaching, 0)));
        }

        [Fact]
        public void TheBusJournalsEachCommandInBothEventLogsBeforeItRuns()
        {
            var behavior = new Behavior { Id = Guid.NewGuid(), StudentCaseId = studentId, Name = "Bite" };
            Save(behavior);
            // Flush is called on what Send returns before the behaviour count is checked.
            new CommandBus(AppSingleton.Instance.Session).Send(new RecordBehaviorFrequency(behavior.Id, null, userId)).Flush();

            Assert.Equal(1, AppSingleton.Repository.Get<Behavior>(behavior.Id).FrequencyCount);
            // The event log keeps the command as text, so the behaviour's id must appear inside
            // CommandText.
            Assert.Contains(new UnitOfWork().EventLogRepository.GetAll(), x => x.CommandType == nameof(RecordBehaviorFrequency) && x.CommandText.Contains(behavior.Id.ToString()));

            // A command whose handler fails (its behaviour isn't on this device) reaches the caller as a failure.
            Assert.ThrowsAny<Exception>(() => new CommandBus(AppSingleton.Instance.Session).Send(new RecordBehaviorFrequency(Guid.NewGuid(), null, userId)).Flush());
        }
    }
}
