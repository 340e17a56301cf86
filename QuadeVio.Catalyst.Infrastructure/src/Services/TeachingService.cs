/*
 * Drives one student's teaching session through a single shared instance. Bootstrap supplies the
 * unit of work and program service. UpdateStudent resets defaults and loads the student, and
 * StartTeachingSession applies student and session-group settings, starts the 100 ms timer and
 * loads the target lists before choosing the first target. Each score goes through ScoreTarget,
 * which logs the command and chooses between repeating the target (correction or mass trials),
 * showing momentum targets or moving to a new open target, then raises events the UI handles.
 * Selected programs are cached per organization, student case and session group, and they narrow
 * the teaching list. The timer tick drives momentary sampling prompts, partial interval sounds and
 * automatic timer checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Domain;
using Serilog;
using QuadeVio.Catalyst.Shared;
using System.Timers;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Events;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Core;
using QuadeVio.Catalyst.Core.RealmDomain;
using QuadeVio.Catalyst.Core.ExtensionMethods;
using Target = QuadeVio.Catalyst.Domain.Target;
using Behavior = QuadeVio.Catalyst.Domain.Behavior;
using IntervalSchedule = QuadeVio.Catalyst.Domain.IntervalSchedule;
using SessionGroup = QuadeVio.Catalyst.Domain.SessionGroup;
using PartialIntervalSession = QuadeVio.Catalyst.Domain.PartialIntervalSession;
using Reminder = QuadeVio.Catalyst.Domain.Reminder;
using Student = QuadeVio.Catalyst.Domain.Student;
using TeachingSessions = QuadeVio.Catalyst.Domain.TeachingSessions;
using User = QuadeVio.Catalyst.Domain.User;


namespace QuadeVio.Catalyst.Infrastructure.Services
{
    /// <summary>
    /// All session state lives in instance fields shared by every method, and callers reach it
    /// through Instance, so values carry over between sessions until UpdateStudent and
    /// StartTeachingSession overwrite them.
    /// </summary>
    public class TeachingService
    {
        /// <summary>
        /// Sentinel values for MaintenaceLevelToPullFrom: LoadTeachingTargets compares against
        /// these three to choose where momentum targets come from, and treats any other value as a
        /// maintenance level id.
        /// </summary>
        public static Guid ALL_CLOSED_TARGETS = Guid.Parse("57E83102-FDEC-41FA-922D-C30178A7810A");
        public static Guid ALL_MASTERED_TARGETS = Guid.Parse("AA9739F9-4543-4E73-81C4-8E1F1EF47357");
        public static Guid CURRENT_PLAYLIST = Guid.Parse("A4F44B4D-5B40-40B8-8594-F910187EBB9B");
        IUnitOfWork unitOfWork;
        Guid studentCaseId;
        /// <summary>
        /// Guards Bootstrap so only the first call sets the unit of work, program service and
        /// program cache.
        /// </summary>
        bool isBootstrapped = false;
        static TeachingService instance = null;
        /// <summary>
        /// Timer period in milliseconds, so momentary intervals and partial interval sounds are
        /// checked about ten times a second.
        /// </summary>
        static readonly int timerInterval = 100;
        /// <summary>
        /// Highest partial interval number whose long sound has played (the record counterpart
        /// below does the same for the short sound); CheckAndPlayPIRSounds compares each against
        /// the current interval number so every sound plays once per interval, and resets both to 0
        /// when no session runs.
        /// </summary>
        private int playedSoundForObserveInterval = 0;
        private int playedSoundForRecordInterval = 0;

        public Guid UserId { get; private set; }

        public event EventHandler CloseSessionEvent = delegate { };
        public event EventHandler DismissEvent = delegate { };
        public event EventHandler SessionCompleteEvent = delegate { };

        public ReminderDisplayService ReminderDisplay { get; set; }

        public event EventHandler LongSoundPlayEvent = delegate { };
        public event EventHandler ShortSoundPlayEvent = delegate { };

        /// <summary>
        /// When false, LoadTeachingTargets returns before filling MomentumList, and NextTarget then
        /// always picks open targets.
        /// </summary>
        public bool MomentumToggled { get; set; } = false;
        /// <summary>
        /// Momentum picks made since the last open target; NextOpenTarget resets it to 0,
        /// NextMomentumTarget raises it, and ResetMomentum sets it to NumberOfMomentumProbes so
        /// that NextTarget skips momentum.
        /// </summary>
        int currentMomentumCount;
        int baselineTrialsRequired;
        int baselineTrialsPerDay;
        /// <summary>
        /// Correction repeats done for the current target; ScoreTargetAndGetNext raises it up to
        /// NumberOfCorrectionTrials and then resets it to 0.
        /// </summary>
        int currentCorrectionCount;
        /// <summary>
        /// One-shot gate for momentary screens: ShowMomentaryScreen clears it before showing
        /// anything, StartTeachingSession sets it, and Cleanup clears it.
        /// </summary>
        public bool CanShowMomentary { get; set; }


        /// <summary>
        /// Program names that narrow TeachingList and GetTargetList; null or empty means no program
        /// filter.
        /// </summary>
        string[] selectedPrograms = null;
        /// <summary>
        /// Program of the latest open target chosen while no momentum run was in progress;
        /// StickyPrograms filters on it and SkipPrograms replaces it.
        /// </summary>
        string currentProgram = null;
        /// <summary>
        /// Targets to present next, set after start, skip, score or manual choice; it can hold a
        /// single null element when no open target remains.
        /// </summary>
        public Target[] Targets { get; set; } = null;
        System.Timers.Timer intervalTimer;

        public IntervalSchedule IntervalSchedule { get; set; } = null;

        public event EventHandler BottomMenuEvent = delegate { };

        public event EventHandler TimerElapsed = delegate { };

        public event EventHandler RefreshScrollingMenuEvent = delegate { };

        /// <summary>
        /// Set only through Initialize; target picking and scoring read this, while GetTargetList
        /// reads the publicly settable SessionKind.
        /// </summary>
        public SessionKind SessionMode { get; private set; } 

        bool isEnabled = false;

        public Target CurrentTarget { get; private set; }

        public Target PreviousTarget { get; private set; }

        public Guid TargetUpdateRow { get; set; } = Guid.Empty;

        public IList<Target> TeachingList { get; private set; }

        public IList<Target> MomentumList { get; private set; }

        public IList<Behavior> MomentaryBehaviors { get; set; }

        public SessionKind SessionKind { get; set; }

        /// <summary>
        /// Passed to PickTarget so the same target is not chosen twice in a row while another
        /// choice exists.
        /// </summary>
        Target lastTargetTaught;

        public SessionGroup SessionToRun { get; set; }

        public string CurrentSessionGroupId { get; set; }

        public event EventHandler<TargetArgs> UndoTargetEvent = delegate {};

        public event EventHandler<TargetArgs> UpdateTargetEvent = delegate { };

        public event EventHandler<MomentaryArgs> ShowMomentaryEvent = delegate { };

        public event EventHandler<TargetMomentaryArgs> ShowTargetMomentaryEvent = delegate { };

        public event EventHandler ChangeTargetEvent = delegate { };

        public event EventHandler ShowIntervalScheduleEvent = delegate { };

        public event EventHandler MultipleMomentumEvent = delegate { };

        public event EventHandler ToggleLeftEvent = delegate { };

        public event EventHandler ShowBehaviorEvent = delegate { };

        public event EventHandler ShowTargetEvent = delegate { };

        /// <summary>
        /// Returns the cached program names for the current key; on a miss it reads the teaching
        /// state's selected programs for this session group, caches them and returns them, or
        /// returns an empty array without caching when no teaching state exists.
        /// </summary>
        public string[] Programs
        {
            get
            {
                // Key format shared by every program cache lookup: organization "A", case "B" and
                // group "C" give "A_B_C".
                var key = $"{Student.OrganizationId}_{Student.StudentCaseId}_{CurrentSessionGroupId}";
                if (SessionToProgramDictionary.ContainsKey(key))
                {
                    return SessionToProgramDictionary[key];
                }
                else
                {
                    var progams_state = unitOfWork.TeachingStateRepository.GetState(Student.StudentCaseId);

                    if (progams_state != null)
                    {
                        //This logic below makes sure we dont keep programs that were deleted
                        var existing_programs = progams_state.Programs.Where(x => x.SessionGroupId == CurrentSessionGroupId && x.Selected).Select(x => x.Name).Distinct().ToArray();

                        SessionToProgramDictionary.Add(key, existing_programs);
                        return existing_programs;
                    }
                }

                return new string[0];
            }
        }

        /// <summary>
        /// Like Programs, but also merges programs that ProgramService now offers for this kind and
        /// group and that the teaching state lacks: they are saved as selected and added to both
        /// the result and the cache.
        /// </summary>
        public string[] GetPrograms(SessionKind sessionKind)
        {
            var key = $"{Student.OrganizationId}_{Student.StudentCaseId}_{CurrentSessionGroupId}";
 
            if (SessionToProgramDictionary.ContainsKey(key))
            {
                var programs = SessionToProgramDictionary[key].ToList();
                var allPrograms = GetAllPrograms(sessionKind);
                var progams_state = unitOfWork.TeachingStateRepository.GetState(Student.StudentCaseId);

                // The merge runs whenever an available program has no saved entry in any session
                // group.
                if (allPrograms.Any(x => !progams_state.Programs.Any(y => y.Name == x)))
                {
                    //need to update
                   var newPrograms =  SaveNewSyncedPrograms(allPrograms, progams_state.Programs);

                    programs.AddRange(newPrograms);
                    SessionToProgramDictionary[key] = programs.ToArray();
                }

                return programs.ToArray();
            }

            else
            {
                var teachingState = unitOfWork.TeachingStateRepository.GetState(Student.StudentCaseId);

                if(teachingState != null)
                {
                    var programsList = teachingState.Programs;
                    
                    // An empty stored list returns at once, so new programs are not merged on this
                    // path.
                    if(programsList.Count <=0)
                        return new string [0];
                    
                    var selectedPrograms = programsList.Where(x => x.SessionGroupId == CurrentSessionGroupId).Where(x => x.Selected).Select(x => x.Name).Distinct().ToArray().ToList();

                    var allPrograms = GetAllPrograms(sessionKind);

                    if(allPrograms.Any(x => !programsList.Any(y => y.Name == x)))
                    {
                        var newPrograms = SaveNewSyncedPrograms(allPrograms, programsList);
                        selectedPrograms.AddRange(newPrograms);
                        // On this path the cache is only written when new programs were added;
                        // otherwise the next call reads the teaching state again.
                        SessionToProgramDictionary[key] = selectedPrograms.ToArray();
                    }

                    return selectedPrograms.ToArray();
                }
            }

            return new string[0];

        }       
      
        /// <summary>
        /// Returns the names in allPrograms that no saved entry (in any session group) has, and
        /// records each one in the teaching state as selected for the current group; for example,
        /// available {A,B,C} against saved {A,B} adds and returns {C}.
        /// </summary>
        List<string> SaveNewSyncedPrograms(List<string> allPrograms, IList<SelectedProgram> allSavedPrograms)
        {
            var programsToAdd = allPrograms.Where(x => !allSavedPrograms.Select(y => y.Name).Contains(x)).ToList();
            var teachingState = unitOfWork.TeachingStateRepository.GetState(studentCaseId);


            foreach(var p in programsToAdd)
            {
                unitOfWork.TeachingStateRepository.AddProgam(teachingState, CurrentSessionGroupId, p, true);
            }

            return programsToAdd;
        }

        List<string> GetAllPrograms(SessionKind sessionKind)
        {

            // An id that yields no Guid becomes Guid.Empty, and then ProgramService receives a
            // null group.
            var groupId = CurrentSessionGroupId.ToGuid().GetValueOrDefault();

            SessionGroup group = groupId != Guid.Empty ? unitOfWork.SessionGroupRepository.GetSqlSessionGroup(groupId) : null;

            // Only the program keys are used, deduplicated, in the order ProgramService returns
            // them.
            return ProgramService.GetPrograms(studentCaseId, group, sessionKind).Select(x => x.Key).Distinct().ToList();
        }
        /// <summary>
        /// Created in Bootstrap, so every program lookup and Initialize require Bootstrap to have
        /// run first.
        /// </summary>
        public Dictionary<string, string[]> SessionToProgramDictionary { get; set; }

        public Guid? RunSpecificSessionGroup { get; set; }

        public Guid MaintenaceLevelToPullFrom { get; set; }

        public Guid? ExcludeTargetsFromMaintenaceLevel { get; set; }

        public MomentumType MomentumType { get; set; }

        public int NumberOfCorrectionTrials { get; set; }

        public int NumberOfMomentumProbes { get; set; }

        public bool ResetThermometers { get; set; }

        public MomentumFilter MomentumFilter { get; set; }

        public bool KeepPromptingOnceDDTMet { get; set; }

        public string[] SelectedMaintenanceLevels { get; private set; } = null;

        public bool LockSettings { get; set; }

        public bool StickyPrograms { get; set; }

        public bool MassTrials { get; set; }

        public CreateBehavior CommandToSave { get; set; }

        public PartialIntervalSession CurrentPIRSession { get; set; }

        public Student Student { get; set; }

        public User User { get; set; }

        public Guid OrganizationId { get; set; }

        public bool AutoAdvance { get; set; }

        public PreferenceAssessmentData PreferenceData { get; set; } = new PreferenceAssessmentData();

        public TargetSelectionMode TargetSelectionMode { get; set; }

        public bool ReminderShowing { get; set; } = false;


        public readonly Dictionary<Guid, MomentaryOption> MomentaryOptions = new Dictionary<Guid, MomentaryOption>();
        public MenuOption MenuOption { get; set; }

        public MenuOption TargetMenu { get; set; }

        public int LastBehaviorTab { get; set; }

        public bool NavigateToCreate { get; set; } = false;

        public IProgramService ProgramService { get; set;}


        /// <summary>
        /// Only the first call takes effect; later calls keep the original unit of work and the
        /// program cache.
        /// </summary>
        public void Bootstrap(IUnitOfWork unitOfWork, IProgramService programService)
        {
            if (isBootstrapped) return;

            this.unitOfWork = unitOfWork;
            ProgramService = programService;
            isBootstrapped = true;
            SessionToProgramDictionary = new Dictionary<string, string[]>();
        }

        /// <summary>
        /// Lazily creates the one instance that all callers share.
        /// </summary>
        public static TeachingService Instance
        {
            get
            {
                return instance ?? (instance = new TeachingService());
            }
        }

        /// <summary>
        /// SetDefaults runs first so the previous student's settings do not leak; Student must load
        /// non-null because its name and code are read right after.
        /// </summary>
        public void UpdateStudent(Guid userId, Guid studentCaseId)
        {
            UserId = userId;
            this.studentCaseId = studentCaseId;
            SetDefaults();
            RefreshStudent();
            RefreshUser();
            UpdateSelectedMaintenanceLevels();
            ErrorLoggingDetails.Current.CurrentStudent = Student.FirstName + " " + Student.LastName;
            ErrorLoggingDetails.Current.CurrentStudentCode = Student.StudentCode;
            ErrorLoggingDetails.Current.CurrentStudentId = studentCaseId;
        }

        /// <summary>
        /// Queried on every access, returning the first open session for this user and student
        /// case, or null.
        /// </summary>
        public TeachingSessions OpenTeachingSession => unitOfWork.TeachingSessionRepository.GetOpenTeachingSessionsForStudent(UserId, studentCaseId).FirstOrDefault();

        public bool HasOpenTeachingSession => OpenTeachingSession != null;

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool StudentIsUsingTeachingSessions()
        {
            return false;
        }

        /// <summary>
        /// The event is raised only when the student has PlaySoundForInterval set; subscribers do
        /// the actual playback, as in PlayShortSound.
        /// </summary>
        public void PlayLongSound()
        {
            if (Student.PlaySoundForInterval)
            {
                LongSoundPlayEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Cleanup stops momentary prompts and the timer before subscribers hear that the session
        /// closed.
        /// </summary>
        public void CloseSession()
        {
            Cleanup();
            CloseSessionEvent(this, new EventArgs());
        }

        public void PlayShortSound()
        {
            if (Student.PlaySoundForInterval)
            {
                ShortSoundPlayEvent(this, new EventArgs());
            }
        }

        public void ToggleLeft()
        {
            ToggleLeftEvent(this, new EventArgs());
        }

        public void DisplayIntervalSchedule(IntervalSchedule intervalSchedule)
        {
            IntervalSchedule = intervalSchedule;
            ShowIntervalScheduleEvent(this, new EventArgs());
        }

        /// <summary>
        /// Moves to a random other program; SessionCompleteEvent fires only outside Teaching mode
        /// when nothing is left, while the change and menu refresh events fire in every case.
        /// </summary>
        public void SkipProgram()
        {
            Targets = SkipPrograms();

            if (Targets.FirstOrDefault() == null) 
            {
                if(SessionMode != SessionKind.Teaching)
                    SessionCompleteEvent(this, new EventArgs());
            }
            ChangeTargetEvent(this, new EventArgs());
            RefreshScrollingMenuEvent(this, new EventArgs());
        }

        /// <summary>
        /// Each session start replaces the reminder display with one built from the student's
        /// current reminders and marks no reminder as showing.
        /// </summary>
        private void ConfigureReminder()
        {
            ReminderShowing = false;
            IList<Reminder> reminders = AppSingleton.Repository.GetReminders(studentCaseId);

            ReminderDisplay = new ReminderDisplayService(reminders)
			{
				ReminderCheckDelay = 5
			};
		}

        public void ShowMultipleMomentum()
        {
            MultipleMomentumEvent(this, new EventArgs());
        }
        public void Dismiss()
        {
            DismissEvent(this, new EventArgs());
        }

        /// <summary>
        /// Chooses the maintenance setting marked default, otherwise the first one with group
        /// "Maintenance", and applies its comma-separated levels; a missing state clears the
        /// levels, while a missing setting leaves them as they were.
        /// </summary>
        private void UpdateSelectedMaintenanceLevels()
        {
            var state = unitOfWork.TeachingStateRepository.GetState(studentCaseId);

            if (state == null)
            {
                SelectedMaintenanceLevels = null;
                return;
            }

            var selectedSettings = state.MaintenanceSettings?.FirstOrDefault( x => x.MaintenanceGroupId == "Maintenance");

            // Expects at most one setting marked default, since SingleOrDefault throws when
            // several match.
            var defaultSetting = state.MaintenanceSettings?.SingleOrDefault(x => x.IsDefaultMaintenanceSelected);

            selectedSettings = defaultSetting ?? selectedSettings;

            if (selectedSettings != null)
            {
                // Splitting keeps any quotes and spaces in each item; quotes are removed where
                // levels are compared in LoadMaintenanceTargets and GetTargetList, but spaces are
                // not.
                var selectedSessonGroupIds = selectedSettings.CommaSeperatedSelectedMaintenanceLevels.Split(',');

                SetSelectedMaintenanceLevels(selectedSessonGroupIds);
            }
        }

        /// <summary>
        /// Starting values before the student and session group data are applied;
        /// StartTeachingSession overwrites most of them.
        /// </summary>
        void SetDefaults()
        {
            TeachingList = new List<Target>();
            MomentumList = new List<Target>();
            MomentumType = MomentumType.Suggested;
            MaintenaceLevelToPullFrom = ALL_MASTERED_TARGETS;
            ExcludeTargetsFromMaintenaceLevel = null;
            MassTrials = false;
            StickyPrograms = false;
            NumberOfCorrectionTrials = 1;
            NumberOfMomentumProbes = 2;
            RunSpecificSessionGroup = null;
            selectedPrograms = null;
            currentProgram = null;
            TargetSelectionMode = TargetSelectionMode.WeightedLeastFrequent;
        }

        /// <summary>
        /// Reports whether the momentary timer for the key runs and its interval; an unknown key
        /// gives false and a null interval.
        /// </summary>
        public bool IsMomentarRunning(Guid key, out int? interval)
        {
            if (MomentaryOptions.TryGetValue(key, out var momentaryTimeOption))
            {
                interval = momentaryTimeOption.Interval;
                return momentaryTimeOption.IsRunning;
            }

            interval = null;

            return false;
        }

        /// <summary>
        /// isEnabled stops a second timer from being created on repeated starts; StopIntervalThread
        /// clears it so the next start builds a new timer, whose Elapsed handler runs on a
        /// thread-pool thread.
        /// </summary>
        void ConfigureTimer()
        {
            if (!isEnabled)
            {
                intervalTimer = new System.Timers.Timer(timerInterval);
                intervalTimer.Elapsed += IntervalWorker;
                intervalTimer.Start();
                isEnabled = true;
            }
        }

        /// <summary>
        /// Reloads the current target after a score so its trial counts are fresh, and puts the
        /// fresh object into TeachingList in place of the stale one; a target not in the list, such
        /// as a momentum target, leaves the list unchanged.
        /// </summary>
        void RefreshCurrentTarget()
        {
            if (CurrentTarget == null)
            {
                return;
            }

            //Get updated target information
            CurrentTarget = GetTarget(CurrentTarget.TargetId);

            //Reset target source location
            var changeIndex = TeachingList.IndexOf(TeachingList.Where(x => x.TargetId == CurrentTarget.TargetId).FirstOrDefault());

            if (changeIndex == -1) {
                return;
            }

            TeachingList[changeIndex] = CurrentTarget;
        }

        /// <summary>
        /// Runs on every tick; the catch logs any failure so one bad tick does not end the handler,
        /// and later ticks still run.
        /// </summary>
        async void IntervalWorker(object sender, EventArgs e)
        {
            try
            {
                TimerElapsed(this, new EventArgs());

                List<Guid> keys;
                // The keys are copied under the lock so the loop below walks a snapshot rather
                // than a dictionary that other calls may change.
                lock (MomentaryOptions)
                {
                     keys = MomentaryOptions.Select (key =>
                        key.Key
                    ).ToList();
                }

                // Momentary checks run on the thread pool and are awaited before partial interval
                // sounds are checked.
                await Task.Run(() =>
                {
                    foreach (Guid key in keys)
                    {
                        TryShowMomentary(key);
                    }
                });

                CheckAndPlayPIRSounds();

                // A true result means the automatic timers changed and the scrolling menu must be
                // redrawn.
                bool refresh = AppSingleton.Instance.Timers.CheckAutomaticTimers();

                if (refresh)
                {
                    this.RefreshScrollingMenuEvent(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "IntervalWorker");
            }
        }

        public void RefreshStudent()
        {
            Student = unitOfWork.StudentRepository.Get(studentCaseId);
        }

        public void RefreshUser()
        {
            User = unitOfWork.UserRepository.Get(UserId);
        }

        /// <summary>
        /// ResetMomentum inside SkipTargets makes the next pick an open target rather than a
        /// momentum target.
        /// </summary>
        public void SkipTarget()
        {
            this.Targets = SkipTargets();

            if (Targets.FirstOrDefault() == null)
            {
                if (SessionMode != SessionKind.Teaching)
                    SessionCompleteEvent(this, new EventArgs());
            }
            ChangeTargetEvent(this, new EventArgs());
        }

        Target[] SkipTargets()
        {
            ResetMomentum();
            return NextTarget();
        }

        /// <summary>
        /// The first pick is always an open target, never momentum; the array holds null when no
        /// target is valid.
        /// </summary>
        public Target[] StartSession()
        {
            return new[] { NextOpenTarget() };
        }

        /// <summary>
        /// With no momentum targets it returns an open target. The Random type, or MomentumCheck
        /// with exactly one probe, gives one momentum target per call until the count reaches
        /// NumberOfMomentumProbes; other types below that count get a batch from SuggestedMomentum.
        /// Example: Random with 2 probes after an open target gives momentum, momentum, then an
        /// open target.
        /// </summary>
        Target[] NextTarget()
        {
            if (MomentumList.Count() == 0)
            {
                return new[] { NextOpenTarget() };
            }

            if ((MomentumType == MomentumType.Random && currentMomentumCount < NumberOfMomentumProbes)
                || (MomentumType == MomentumType.MomentumCheck && currentMomentumCount < NumberOfMomentumProbes && NumberOfMomentumProbes == 1))
            {
                return NextMomentumTarget();
            }
            
            if (MomentumType != MomentumType.Random && currentMomentumCount < NumberOfMomentumProbes)
            {
                // SuggestedMomentum leaves currentMomentumCount and CurrentTarget unchanged, so
                // later calls keep returning batches until a skip or an open pick changes the
                // count.
                return SuggestedMomentum(NumberOfMomentumProbes); 
            }
            
            else
            {
                return new[] { NextOpenTarget() };
            }
        }

        Target[] NextMomentumTarget()
        {
            // With StickyPrograms only targets of the current program are considered.
            CurrentTarget = StickyPrograms ? MomentumList.Where(x => x.ProgramName == currentProgram).PickWeighted() : MomentumList.PickWeighted();

            if (CurrentTarget == null)
            {
                // When no momentum target can be picked it falls back to an open target, which
                // also resets the count to 0.
                CurrentTarget = NextOpenTarget();
            }
            else
            {
                currentMomentumCount++;
            }

            return new[] { CurrentTarget };
        }

        /// <summary>
        /// Picks the next open target: targets that reached DesiredTrials are dropped unless
        /// KeepPromptingOnceDDTMet is set (TrialCount 3 with DesiredTrials 3 is excluded), and
        /// StickyPrograms keeps only currentProgram, so an exhausted current program yields null
        /// even if other programs still have targets.
        /// </summary>
        Target NextOpenTarget()
        {
            IList<Target> validTargets;

            if (KeepPromptingOnceDDTMet)
            {
                validTargets = TeachingList.ToList();
            }
            else
            {
                validTargets = TeachingList.Where(x => x.TrialCount < x.DesiredTrials).ToList();
            }
           
            if (currentProgram != null)
            {
               validTargets = StickyPrograms ? validTargets.Where(x => x.ProgramName == currentProgram).ToList() : validTargets;                
            }

            if (validTargets.Count == 0)
            {
                return null;
            }

            CurrentTarget = PickTarget(validTargets, lastTargetTaught);

            // Recorded even when no target was found, so the next pick has no previous target to
            // avoid.
            lastTargetTaught = CurrentTarget;

            if(CurrentTarget == null)
            {
				return null;
            }

            // The program changes only when no momentum run was in progress; after ResetMomentum
            // with probes above 0 the count is non-zero, so a program set by SkipPrograms stays in
            // force.
            if (currentMomentumCount == 0)
            {
                currentProgram = CurrentTarget.ProgramName;
            }

            // Reset so the next NextTarget call starts a new momentum run.
            currentMomentumCount = 0;

            return CurrentTarget;
        }

        /// <summary>
        /// Selects by TargetSelectionMode: next after the last target, random excluding the last
        /// target, or weighted excluding the last target (random on the first pick); any other mode
        /// gives null.
        /// </summary>
        Target PickTarget(IList<Target> targetsToChooseFrom, Target lastTarget)
        {
            Target nextTarget = null;

            switch (TargetSelectionMode)
            {
                case TargetSelectionMode.WeightedMostRecentlyUsedHandicap:

                    nextTarget = targetsToChooseFrom.PickNext<Target>(lastTarget);

                    break;
                case TargetSelectionMode.Random:

                    nextTarget = lastTarget == null ? targetsToChooseFrom.PickRandom() : targetsToChooseFrom.Where(x => x.TargetId != lastTarget.TargetId).PickRandom();

                    break;
                case TargetSelectionMode.WeightedLeastFrequent:

                    nextTarget = lastTarget == null ? targetsToChooseFrom.PickRandom() : targetsToChooseFrom.Where(x => x.TargetId != lastTarget.TargetId).PickWeighted();

                    break;
            }
            
			// When excluding the last target leaves nothing, as with one valid target that was
			// just taught, it retries once without the exclusion.
			if (lastTarget != null && nextTarget == null)
			{
				return PickTarget(targetsToChooseFrom, null);
			}

            return nextTarget;
        }

        /// <summary>
        /// Only the first element is used. ChangeTargetEvent starts with one empty handler, so a
        /// single handler means no one else listens, and ShowTargetEvent is raised instead.
        /// </summary>
        public void ManuallyDisplayTarget(Target[] target)
        {
            Target[] selectedTargets = ManuallySelectTarget(target[0].TargetId);

            Targets = selectedTargets;

            if (ChangeTargetEvent != null)
            {
                var subscribers = ChangeTargetEvent.GetInvocationList();

                if (subscribers.Count() == 1)
                {
                    ShowTargetEvent(this, new EventArgs());
                }
                else
                {
                    ChangeTargetEvent(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// A manual choice ends any correction or momentum run; GetTarget also sets CurrentTarget,
        /// and it resets currentProgram because the count is now 0.
        /// </summary>
        Target[] ManuallySelectTarget(Guid targetId)
        {
            currentMomentumCount = 0;
            currentCorrectionCount = 0;
            Target target = GetTarget(targetId);
            lastTargetTaught = target;
            return new[] { target };
        }

        /// <summary>
        /// Shuffles momentum targets by a random sort key and takes up to count of them; with 5
        /// targets and count 2, two random ones return, and StickyPrograms limits the pool to the
        /// current program.
        /// </summary>
        public Target[] SuggestedMomentum(int count)
        {
            var rand = new Random();

            if (!StickyPrograms)
            {
                return MomentumList.OrderBy(x => rand.Next()).Take(count).ToArray();
            }
            else
            {
                return MomentumList.Where(x => x.ProgramName == currentProgram).OrderBy(x => rand.Next()).Take(count).ToArray();
            }
        }

        /// <summary>
        /// Setting the count to the probe limit makes every momentum condition in NextTarget false,
        /// so the next pick is an open target.
        /// </summary>
        void ResetMomentum()
        {
            currentMomentumCount = NumberOfMomentumProbes;
        }

        /// <summary>
        /// Resolves the session group to run and applies its settings. LockSessionSettings keeps
        /// the student's correction, probe, selection and momentum values, but auto advance and
        /// sticky programs are always taken from the setting, and MassTrials is the inverse of
        /// AutoAdvance.
        /// </summary>
        private void SetTeachingState(string sessionGroupId)
        {
            var teachingState = unitOfWork.TeachingStateRepository.GetState(Student.StudentCaseId);
            var guidOfSessionGroup = Guid.Empty;
            
            // An id that does not parse as a Guid leaves SessionToRun null.
            if(Guid.TryParse(sessionGroupId, out guidOfSessionGroup))
            {
                var selectedSession = unitOfWork.SessionGroupRepository.GetSqlSessionGroup(Guid.Parse(sessionGroupId));
                SessionToRun = selectedSession != null ? selectedSession : null;
            }
            else
            {
                SessionToRun = null;
            }

            if (teachingState != null)
            {
                var sessionSettings = teachingState.SessionSettings;
                // Takes the first entry in stored order that is either marked default or matches
                // the group, so an earlier default entry wins over a later group match.
                var selectedSettings = sessionSettings.Where(x => x.IsDefaultSessionSelected || x.SessionGroupId == sessionGroupId).FirstOrDefault();

                var selectedMaintenanceSettings = teachingState.MaintenanceSettings.FirstOrDefault(x => x.MaintenanceGroupId == "Maintenance");

               // A default maintenance setting overrides the "Maintenance" one; SingleOrDefault
               // throws if several are marked default.
               selectedMaintenanceSettings = teachingState.MaintenanceSettings.SingleOrDefault(x => x.IsDefaultMaintenanceSelected) ?? selectedMaintenanceSettings;

                if (selectedSettings != null)
                {
                    if (!Student.LockSessionSettings) {
                        NumberOfCorrectionTrials = selectedSettings.CorrectTrials;
                        NumberOfMomentumProbes = selectedSettings.NumberMomentumProbes;
                        TargetSelectionMode = (TargetSelectionMode)selectedSettings.TargetSelectionMode;
                        MomentumType = (MomentumType)selectedSettings.MomentumType;
                        MomentumToggled = selectedSettings.MomentumProbes;
                    }

                    MassTrials = !selectedSettings.AutoAdvance;
                    AutoAdvance = selectedSettings.AutoAdvance;
                    StickyPrograms = selectedSettings.StickyPrograms;
                }
                
                // Maintenance mode uses all maintenance targets unless the chosen maintenance
                // setting has AllMaintenanceSelected off.
                MomentumFilter = MomentumFilter.AllMaintenance;

                if (selectedMaintenanceSettings != null && !selectedMaintenanceSettings.AllMaintenanceSelected)
                {
                    MomentumFilter = MomentumFilter.MaintenaceLevel;   
                }
            }
        }

		/// <summary>
		/// Student-level values applied before the session group settings, which may override them;
		/// momentum is on whenever the student has at least one probe.
		/// </summary>
		void SetTeachingStateFromStudentData()
		{
			NumberOfCorrectionTrials = Student.CorrectionTrials;
			NumberOfMomentumProbes = Student.MomentumProbes;
			TargetSelectionMode = (TargetSelectionMode)Student.SelectionMode;
			MomentumType = (MomentumType)Student.MomentumType;
			MaintenaceLevelToPullFrom = Student.MaintenanceLevelToPullFrom;
			ExcludeTargetsFromMaintenaceLevel = Student.ExcludeTargetsFromMaintenanceLevel;
			MomentumToggled = NumberOfMomentumProbes > 0;
		}

		/// <summary>
		/// Order matters: student data, then group settings, then the session group, because
		/// RunSpecificSessionGroup must be set before Initialize so LoadTeachingTargets limits
		/// targets to that group; the first target is then chosen and announced.
		/// </summary>
		public void StartTeachingSession(string sessionGroupId, SessionKind sessionKind)
		{
			CurrentSessionGroupId = sessionGroupId;
            SetTeachingStateFromStudentData();
            SetTeachingState(sessionGroupId);

            // A group id that yields no Guid is looked up as Guid.Empty; a null result leaves
            // RunSpecificSessionGroup null, so all acquisition targets load.
            SessionGroup group = unitOfWork.SessionGroupRepository.GetSqlSessionGroup(sessionGroupId.ToGuid().GetValueOrDefault());

            CanShowMomentary = true;

            ErrorLoggingDetails.Current.StudentSelectedTime = System.DateTime.Now;

            var updateDateCommand = new UpdateLastOpenDate(studentCaseId);

			Infrastructure.Services.Syncing.CommandLogService.Instance.AddToCommandLog(updateDateCommand, UserId, OrganizationId);

			// Starts momentary prompting, loads the partial interval session and starts the timer.
			StartIntervalThread();
			ConfigureReminder();

			RunSpecificSessionGroup = group == null ? null : (Guid?)group.SessionGroupId;
            Initialize(sessionKind, Student.BaselineTrialsRequired, Student.BaselineTrialsPerDay);
            Targets = StartSession();
            ChangeTargetEvent(this, new EventArgs());
		}

		/// <summary>
		/// Keeps baseline targets still short of the required count (required 3: a count of 2
		/// stays, 3 is dropped), and zeroes probes so NextTarget never offers momentum in baseline.
		/// </summary>
		void LoadBaselineTargets()
		{
            TeachingList = AppSingleton.Repository.GetTargetsByStatus(TargetStatus.Baseline, studentCaseId).Where(x => x.CurrentBaselineCount < baselineTrialsRequired).ToList();          
            NumberOfMomentumProbes = 0;
        }

        /// <summary>
        /// Plays the long sound once when a new interval number starts and the short sound once
        /// when the remaining time first drops to RecordInterval or below; for example, interval 2
        /// beginning plays the long sound and sets the observe marker to 2.
        /// </summary>
        void CheckAndPlayPIRSounds()
        {
            if (CurrentPIRSession == null || !CurrentPIRSession.IsRunning)
            {
                playedSoundForRecordInterval = 0;
                playedSoundForObserveInterval = 0;

                return; 
            }

            var currentInterval = CurrentPIRSession.CurrentInterval;

            var remainingIntervalTime = currentInterval.Remaining;

            if(remainingIntervalTime <= CurrentPIRSession.RecordInterval)
            {
                 if(playedSoundForRecordInterval < currentInterval.IntervalNumber)
                {
                    //We need to play the sound at the record interval
                    PlayShortSound();
                    playedSoundForRecordInterval = currentInterval.IntervalNumber;
                }
            }

            if(playedSoundForObserveInterval < currentInterval.IntervalNumber)
            {
                //We need to play the sound at the observe interval
                PlayLongSound();
                playedSoundForObserveInterval = currentInterval.IntervalNumber;
            }
        }

        /// <summary>
        /// Besides returning the target it sets CurrentTarget, and it sets currentProgram when no
        /// momentum run is in progress.
        /// </summary>
        Target GetTarget(Guid targetId)
        {
            CurrentTarget = AppSingleton.Repository.Session.Load<Target>(targetId);

            if (currentMomentumCount == 0)
            {
                currentProgram = CurrentTarget.ProgramName;
            }

            return CurrentTarget;
        }

        public void RefreshScrollingMenu()
        {
            RefreshScrollingMenuEvent(this, new EventArgs());
        }

        /// <summary>
        /// Auto-start uses the Guid.Empty key, which ShowMomentaryScreen treats as the behavior
        /// prompt rather than a target.
        /// </summary>
        void StartIntervalThread()
        {
            if (Student.AutoStartMomentary && HasMomentaryBehaviors(studentCaseId))
            {
                StartMomentary(Guid.Empty, Student.MomentaryTimeSampleIntervalInSeconds);
            }

            CurrentPIRSession = PartialInterval.GetSession(studentCaseId);

            ConfigureTimer();
        }

        /// <summary>
        /// Unhooking before stopping and clearing isEnabled lets ConfigureTimer create a fresh
        /// timer on the next session start.
        /// </summary>
        public void StopIntervalThread()
        {
            if (intervalTimer != null)
            {
                intervalTimer.Elapsed -= IntervalWorker;
                intervalTimer.Stop();
                intervalTimer = null;
                isEnabled = false;
            }
        }

        public void UpdateFrequency()
        {
            BottomMenuEvent(this, new EventArgs());
        }

        /// <summary>
        /// Guid.Empty shows behaviors whose DataType is 2; any other key is treated as a target id.
        /// The gate is cleared before either, even when nothing is shown, and stays closed until
        /// something sets CanShowMomentary again.
        /// </summary>
        public void ShowMomentaryScreen(Guid key)
        {
            if (CanShowMomentary)
            {
                CanShowMomentary = false;

                if (key == Guid.Empty)
                {
                    MomentaryBehaviors = AppSingleton.Repository.GetBehaviors(studentCaseId).Where(x => x.DataType == (int)BehaviorDataType.Momentary).ToList();

                    if (!MomentaryBehaviors.Any())
                    {
                        return;
                    }

                    ShowMomentaryEvent(this, new MomentaryArgs(MomentaryBehaviors));
                }
                else
                {
                    Target target = AppSingleton.Repository.Get<Target>(key);

                    if (target == null) { return; }

                    ShowTargetMomentaryEvent(this, new TargetMomentaryArgs(target));
                }
            }
        }

        /// <summary>
        /// A known key is restarted with the new interval and an unknown one is added;
        /// LastTimeShown is set to now, so the first prompt comes one full interval later, for
        /// example 30 seconds after start.
        /// </summary>
        public void StartMomentary(Guid key, int interval)
        {
            try
            {
                lock (MomentaryOptions)
                if (MomentaryOptions.TryGetValue(key, out var momentaryTimeOption))
                {
                    momentaryTimeOption.IsRunning = true;
                    momentaryTimeOption.Interval = interval;
                    momentaryTimeOption.LastTimeShown = SystemTime.UtcNow;
                    MomentaryOptions[key] = momentaryTimeOption;
                }
                else
                {
                    MomentaryOptions.Add(key, new MomentaryOption()
                    {
                        Interval = interval,
                        IsRunning = true,
                        LastTimeShown = SystemTime.UtcNow
                    });
                }
            }
            catch(Exception ex)
            {
                Log.Error(ex, "StartMomentary");
            }
        }

        /// <summary>
        /// Clearing LastTimeShown makes TryShowMomentary skip this key; an unknown key is ignored.
        /// </summary>
        public void StopMomentary(Guid key)
        {
            lock (MomentaryOptions)
            if (MomentaryOptions.TryGetValue(key, out var momentaryTimeOption))
            {
                momentaryTimeOption.IsRunning = false;
                momentaryTimeOption.LastTimeShown = null;
                MomentaryOptions[key] = momentaryTimeOption;
            }
        }

        /// <summary>
        /// Both mode properties get the same value, and the baseline values are stored for
        /// LoadBaselineTargets and scoring.
        /// </summary>
        public void Initialize(SessionKind sessionMode, int baselineTrialsRequired, int baselineTrailsPerDay)
        {
            SessionMode = sessionMode;
            SessionKind = sessionMode;
            this.baselineTrialsRequired = baselineTrialsRequired;
            baselineTrialsPerDay = baselineTrailsPerDay;
            Initialize();
        }

        /// <summary>
        /// Loads the targets for the mode, then narrows them to the selected programs taken from
        /// the cache or, when ProgramService is set, from the teaching state, without caching them;
        /// no selected programs leaves the list whole.
        /// </summary>
        void Initialize()
        {
            if (ResetThermometers)
            {
                AppSingleton.Repository.ResetThermometers(studentCaseId);
            }

            switch (SessionMode)
            {
                case SessionKind.Teaching:
                    LoadTeachingTargets();
                    break;
                case SessionKind.Baseline:
                    LoadBaselineTargets();
                    break;
                case SessionKind.Maintenance:
                    LoadMaintenanceTargets();
                    break;
            }

            var key = $"{Student.OrganizationId}_{Student.StudentCaseId}_{CurrentSessionGroupId}";

            if (SessionToProgramDictionary.ContainsKey(key))
            {
                selectedPrograms = SessionToProgramDictionary[key];
            }
            else if(ProgramService != null)
            {
                var progams_state = unitOfWork.TeachingStateRepository.GetState(Student.StudentCaseId);

                if (progams_state != null)
                {
                    //This logic below makes sure we dont keep programs that were deleted
                    var existing_programs = progams_state.Programs.Where(x => x.SessionGroupId == CurrentSessionGroupId && x.Selected).Select(x => x.Name).Distinct().ToArray();
                    selectedPrograms = existing_programs;
                }
            }

            if (selectedPrograms != null && selectedPrograms.Any())
            {
                this.TeachingList = this.TeachingList.Where(x => selectedPrograms.Contains(x.ProgramName)).ToList();
            }
        }

        /// <summary>
        /// Prompts once the interval has passed: with a 30 second interval last shown at 0 s, a
        /// tick at 30.05 s plays the sound and shows the screen, and the new start time is that
        /// tick, so each cycle can run up to one tick long.
        /// </summary>
        void TryShowMomentary(Guid key)
        {
            if (MomentaryOptions.TryGetValue(key, out var momentaryTimeOption))
            {
                if (momentaryTimeOption.LastTimeShown.HasValue)
                {
                    TimeSpan span = SystemTime.UtcNow - momentaryTimeOption.LastTimeShown.Value;

                    if (momentaryTimeOption.IsRunning && span.TotalSeconds >= momentaryTimeOption.Interval)
                    {
                        PlayShortSound();

                        ShowMomentaryScreen(key);

                        momentaryTimeOption.LastTimeShown = SystemTime.UtcNow;
                        lock (MomentaryOptions)
                        {
                            MomentaryOptions[key] = momentaryTimeOption;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same DataType 2 test that ShowMomentaryScreen uses to pick momentary
        /// behaviors.
        /// </summary>
        public bool HasMomentaryBehaviors(Guid studentCaseId)
        {
            var behaviors = unitOfWork.BehaviorRepository.GetBehaviors(studentCaseId);
            return behaviors.Any(x => x.DataType == (int)BehaviorDataType.Momentary);
        }

        /// <summary>
        /// Outside Teaching mode an empty result completes the session without ChangeTargetEvent;
        /// in Teaching mode ChangeTargetEvent fires even when Targets holds null.
        /// </summary>
        public void ScoreTarget(ICommand scoreCommand, bool independentResponse)
        {
            Targets = ScoreTargetAndGetNext(scoreCommand, independentResponse);

            if (Targets.FirstOrDefault() == null && SessionMode != SessionKind.Teaching)
            {
                UpdateTargetEvent(this, new TargetArgs(PreviousTarget));
                SessionCompleteEvent(this, new EventArgs());

                return;
            }

            UpdateTargetEvent(this, new TargetArgs(PreviousTarget));
            ChangeTargetEvent(this, new EventArgs());
        }

        /// <summary>
        /// Saves the score first so CurrentTarget has its new trial count, then checks in order:
        /// baseline limit reached, maintenance, mass trials, independent answer, correction
        /// repeats. Baseline targets below their daily count fall through to the later checks. With
        /// NumberOfCorrectionTrials 1, a wrong answer repeats the target once and the next answer
        /// moves on.
        /// </summary>
        public Target[] ScoreTargetAndGetNext(ICommand scoreCommand, bool independentResponse)
        {
            SaveTargetScore(scoreCommand);

            PreviousTarget = CurrentTarget;

            // Requires a current target. With 3 trials per day, a target whose count reaches 3
            // leaves the list; RefreshCurrentTarget put this same object into TeachingList, so
            // Remove finds it there.
            if (SessionMode == SessionKind.Baseline &&
                CurrentTarget.TrialCount >= baselineTrialsPerDay)
            {
                TeachingList.Remove(CurrentTarget);
                return NextTarget();
            }
            else if (SessionMode == SessionKind.Maintenance)
            {
                // Filtering by maintenance level teaches each target once per session; otherwise
                // maintenance targets stay in the list and can come up again.
                if (MomentumFilter == MomentumFilter.MaintenaceLevel)
                {
                    TeachingList.Remove(CurrentTarget);
                }

                return NextTarget();
            }
            else if (MassTrials)
            {
                return new[] { CurrentTarget };
            }
            else if (independentResponse && currentCorrectionCount == 0)
            {
                return NextTarget();
            }
            else if (currentCorrectionCount < NumberOfCorrectionTrials)
            {
                currentCorrectionCount++;
                return new[] { CurrentTarget };
            }
            else
            {
                currentCorrectionCount = 0;
                return NextTarget();
            }
        }

        /// <summary>
        /// Logs the score under the user's portal id and organization before reloading the target,
        /// so the reload sees the new count.
        /// </summary>
        private void SaveTargetScore(ICommand scoreCommand)
        {
			CommandLogService.Instance.AddToCommandLog(scoreCommand, User.PortalUserId, User.OrganizationId);

            RefreshCurrentTarget();
        }

        /// <summary>
        /// The key uses CurrentSessionGroupId, which SetSelectedPrograms assigns just before
        /// calling this.
        /// </summary>
        void AddProgramsToSessionDictionary(string[] programs, string sessionGroupId)
        {          
            var key = $"{Student.OrganizationId}_{Student.StudentCaseId}_{CurrentSessionGroupId}";
            
			if (!SessionToProgramDictionary.ContainsKey(key))
			{
				SessionToProgramDictionary.Add(key, programs);
			}
			else
			{
				SessionToProgramDictionary[key] = programs;
			}
        }

        /// <summary>
        /// An empty array leaves the cache alone but clears the selection. Filtering works on the
        /// current TeachingList, which is reloaded only when empty, so a selection applies within
        /// the targets already present.
        /// </summary>
        public void SetSelectedPrograms(string[] programs, string sessionGroupId)
        {
            CurrentSessionGroupId = sessionGroupId;

			if (programs.Count() > 0)
			{
				AddProgramsToSessionDictionary(programs, sessionGroupId);
			}

            selectedPrograms = programs;

            if (TeachingList == null || TeachingList.Count == 0)
            {
                UpdateTeachingList();
            }

			if (selectedPrograms != null && selectedPrograms.Any())
			{
				TeachingList = TeachingList.Where(x => selectedPrograms.Contains(x.ProgramName)).ToList();
			}
		}

        public void SetSelectedMaintenanceLevels(string[] levels)
        {
            SelectedMaintenanceLevels = levels;
        }

        /// <summary>
        /// Reloads acquisition targets for the specific session group when one is set, otherwise
        /// for the whole case.
        /// </summary>
        void UpdateTeachingList()
        {
            if(RunSpecificSessionGroup != null)
            {
                TeachingList = AppSingleton.Repository.GetTargetsByStatusAndGroup(TargetStatus.Acquisition, studentCaseId, RunSpecificSessionGroup.Value);
            }
            else
            {
                TeachingList = AppSingleton.Repository.GetTargetsByStatus(TargetStatus.Acquisition, studentCaseId);
            }
        }

        /// <summary>
        /// Loads acquisition targets, then, if momentum is on, the momentum pool chosen by
        /// MaintenaceLevelToPullFrom; CURRENT_PLAYLIST without RunSpecificSessionGroup gives an
        /// empty pool.
        /// </summary>
        void LoadTeachingTargets()
        {
            if (RunSpecificSessionGroup.HasValue)
            {
                TeachingList = AppSingleton.Repository.GetTargetsByStatusAndGroup(TargetStatus.Acquisition, studentCaseId, RunSpecificSessionGroup.Value);
            }
            else
            {
                TeachingList = AppSingleton.Repository.GetTargetsByStatus(TargetStatus.Acquisition, studentCaseId);
            }


            if (!MomentumToggled)
            {
                return;
            }

            if (MaintenaceLevelToPullFrom == TeachingService.ALL_CLOSED_TARGETS)
            {
                MomentumList = AppSingleton.Repository.GetTargetsByStatusAndType(TargetStatus.Closed, TargetKind.Target, studentCaseId);
            }
            else if (MaintenaceLevelToPullFrom == TeachingService.ALL_MASTERED_TARGETS)
            {
                MomentumList = AppSingleton.Repository.GetMasteredTargets(TargetKind.Target, studentCaseId, ExcludeTargetsFromMaintenaceLevel);
            }
            else if (MaintenaceLevelToPullFrom == TeachingService.CURRENT_PLAYLIST)
            {
                MomentumList = RunSpecificSessionGroup.HasValue ? AppSingleton.Repository.GetMomentumTargetsForPlaylist(TargetKind.Target, studentCaseId, RunSpecificSessionGroup.Value) : new List<Target>();
            }
            else
            {
                MomentumList = AppSingleton.Repository.GetTargetsInMaintenanceLevel(TargetKind.Target, studentCaseId, MaintenaceLevelToPullFrom);
            }
        }

        /// <summary>
        /// Chooses level-filtered or all maintenance targets, keeps only the selected levels
        /// (quotes removed before comparison), and zeroes probes so no momentum runs in
        /// maintenance.
        /// </summary>
        void LoadMaintenanceTargets()
        {
            if (MomentumFilter == MomentumFilter.MaintenaceLevel)
            {
                TeachingList = AppSingleton.Repository.GetMaintenanceTargets(studentCaseId);
            }
            else
            {
                 TeachingList = AppSingleton.Repository.GetAllMaintenanceTargets(studentCaseId);
            }

            if (SelectedMaintenanceLevels != null && SelectedMaintenanceLevels.Any())
            {
                var filtered = SelectedMaintenanceLevels.Select(x => x.Replace("'",""));
                TeachingList = this.TeachingList.Where(x => filtered.Contains(x.MaintenanceLevelName)).ToList();
            }

            NumberOfMomentumProbes = 0;
        }

        Target[] SkipPrograms()
        {
            currentCorrectionCount = 0;

            ResetMomentum();

            // Picks a random program from the teaching list other than the current one; NextTarget
            // then favors it through StickyPrograms and the non-zero momentum count.
            currentProgram = TeachingList.Select(x => x.ProgramName).Distinct().Where(x => x != currentProgram).PickRandom();

            return NextTarget();
        }

        /// <summary>
        /// Returns schedules referenced by any of the targets; the cast lets the schedule id match
        /// targets' nullable ids.
        /// </summary>
        public IList<IntervalSchedule> GetIntervalSchedules(IList<Target> targets)
        {
            return AppSingleton.Repository.GetIntervalSchedules(studentCaseId).Where(x => targets.Select(y => y.IntervalScheduleId).Contains((Guid?)x.IntervalScheduleId)).ToList();
        }

        /// <summary>
        /// Distinct program names sorted alphabetically, for grouping the targets under headers.
        /// </summary>
        public IList<string> GetHeaders(IList<Target> targets)
        {
            return targets.Select(x => x.ProgramName).Distinct().OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Builds a fresh list for display from the repository by SessionKind, ignoring trial
        /// counts: baseline reads the student's required count, and teaching uses SessionToRun
        /// rather than RunSpecificSessionGroup. It then applies the program filter and keeps the
        /// first entry for each TargetId.
        /// </summary>
        public IList<Target> GetTargetList()
        {
            IList<Target> targets = new List<Target>();

            if (SessionKind == SessionKind.Baseline)
            {
                targets = AppSingleton.Repository.GetTargetsByStatus(TargetStatus.Baseline, studentCaseId).Where(x => x.CurrentBaselineCount < Student.BaselineTrialsRequired).ToList();
            }
            else if (SessionKind == SessionKind.Maintenance)
            {             
                if(MomentumFilter == MomentumFilter.MaintenaceLevel)
                {
                    targets = AppSingleton.Repository.GetMaintenanceTargets(studentCaseId);
               }
                else
                {
                    targets = AppSingleton.Repository.GetAllMaintenanceTargets(studentCaseId);
                }

                if (SelectedMaintenanceLevels != null && SelectedMaintenanceLevels.Any())
                {
                    var filtered = SelectedMaintenanceLevels.Select(x => x.Replace("'", ""));
                    targets = targets.Where(x => filtered.Contains(x.MaintenanceLevelName)).ToList();
                }
            }

            if (SessionKind == SessionKind.Teaching)
            {
                if (SessionToRun != null)
                {
                    targets = unitOfWork.TargetRepository.GetTargetsByStatusAndGroup(TargetStatus.Acquisition, studentCaseId, SessionToRun.SessionGroupId).ToList();
                }
                else
                {
                    targets =  AppSingleton.Repository.GetTargetsByStatus(TargetStatus.Acquisition, studentCaseId).ToList();
                }         
            }

            if (selectedPrograms != null && selectedPrograms.Any())
            {
                targets = targets.Where(x => selectedPrograms.Contains(x.ProgramName)).ToList();
            }

            targets = targets.GroupBy(t => t.TargetId).Select(g => g.First()).ToList();

            return targets;
        }

        /// <summary>
        /// Only loads the target and notifies subscribers, which carry out the undo.
        /// </summary>
        public void UndoTarget(Guid targetId)
        {
            Target targetToUndo = AppSingleton.Repository.Get<Target>(targetId);
            UndoTargetEvent(this, new TargetArgs(targetToUndo));
        }

        /// <summary>
        /// Stops prompts and the timer; momentary options stay in the dictionary.
        /// </summary>
        public void Cleanup()
        {
            CanShowMomentary = false;
            StopIntervalThread();
        }

        public void DisplayBehaviorWindow()
        {
            ShowBehaviorEvent(this, new EventArgs());
        }

        public void ChangeTarget()
        {
            ChangeTargetEvent(this, new EventArgs());
        }

        /// <summary>
        /// Thermometers are acquisition prompt-level and reinforcer targets, and behaviors are
        /// those with DataType 0 or 4. Mode Behaviors clears the behaviors, Rates clears the
        /// thermometers, Rates_And_Behaviors clears both, and any other mode keeps both. Timers are
        /// loaded from the database only the first time for the case.
        /// </summary>
        public ScrollMenuModel GetScrollingMenuData()
        {
            IList<Target> promptLevelTargets = AppSingleton.Repository.GetTargetsByStatusAndType(TargetStatus.Acquisition, TargetKind.PromptLevel, Student.StudentCaseId);

            IList<Target> reinforcerTargets = AppSingleton.Repository.GetTargetsByStatusAndType(TargetStatus.Acquisition, TargetKind.Reinforcer, Student.StudentCaseId);

            IList<Target> thermometers = promptLevelTargets.Union(reinforcerTargets).ToList();

            List<Behavior> behaviors = AppSingleton.Repository.GetBehaviors(Student.StudentCaseId).Where(x => x.DataType == 0 || x.DataType == 4).ToList();

            switch (Student.TallyButtonMode)
            {
                case (int)TallyButtonMode.Behaviors:
                    behaviors = new List<Behavior>();
                    break;
                case (int)TallyButtonMode.Rates:
                    thermometers = new List<Target>();
                    break;
                case (int)TallyButtonMode.Rates_And_Behaviors:
                    behaviors = new List<Behavior>();
                    thermometers = new List<Target>();
                    break;
            }

            if (!AppSingleton.Instance.Timers.Exists(Student.StudentCaseId)) {
                AppSingleton.Instance.Timers.LoadFromDb(Student.StudentCaseId, Student.RateTimerStartTime, Student.RateTimerEndTime);
            }

            return new ScrollMenuModel(thermometers.ToList(), behaviors, User.PortalUserId);
        }

        public void ShowTarget()
        {
            ShowTargetEvent(this, new EventArgs());
        }
    }
}
