using Realms;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.RealmDomain
{
    /// <summary>
    /// POCO Realm class representing the Target table and it's helper methods
    /// </summary>
    public class Target : RealmObject
    {
        /// <summary>
        /// The unique identifier
        /// </summary>
        [PrimaryKey]
        public string TargetId { get; set; }

        /// <summary>
        /// The related Student
        /// </summary>        
        public Student Student { get; set; }

        /// <summary>
        /// The related Student's Id associated with the related Student
        /// </summary>
        public string StudentCaseId { get; set; }

        /// <summary>
        /// The type of 'Target' (Frequency in a time window, Trials, SD:R, SD:R+, SD:RR, Rate (rate per minute) etc)
        /// </summary>
        [Indexed]
        public int TargetKind { get; set; }

        /// <summary>
        /// The amount (in seconds) the target will take
        /// </summary>
        public int? DurationInSeconds { get; set; }

        /// <summary>
        /// The status of the Target (Active (not closed), Acquired). Closed status represented by IsClosed
        /// </summary>
        [Indexed]
        public int Status { get; set; }

        /// <summary>
        /// The program's name this target is associated with
        /// </summary>
        public string ProgramName { get; set; }

        /// <summary>
        /// The Start of the 'Trial' (SD:R, SD:R+, SD:RR) instruction. Maximum 40 characters
        /// </summary>
        public string SD { get; set; }

        /// <summary>
        /// The name of the Target. Maximum 100 characters to eliminate issues with max size paper and text boxes) Max 100 characters
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The associated notes that are updatable per customer, but this is the 'demo' text on initial setup
        /// </summary>
        public string HTMLNotes { get; set; }

        /// <summary>
        /// The behind the scenes instructions for running this Target
        /// </summary>
        public string ProgramInstructions { get; set; }

        /// <summary>
        /// Determines if the Target is deleted or not. We are not hard deleting any data so it needs to be marked in order to not sync or be available in the app when run
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// The interval schedule associated with running or calculating
        /// </summary>
        public string IntervalScheduleId { get; set; }

        /// <summary>
        /// The only available code for SD:R, SD:R+, SD:RR targets. For other types it is an empty guid.
        /// </summary>
        public string IndependentPromptCodeId { get; set; }

        /// <summary>
        /// How many errorless prompts should be given prior to the student responding correctly
        /// e.g. "X 2*1, 1.5, 1, 0.5, 0" X = target number of consecutive correct responses. e.g.
        /// Target Number: 2
        /// "2*1, 1.5, 1, 0.5, 0" if a complete daily prompt variation was created then 2 correct responses in a trial is required with no errorless prompts, 1 with a 1 second delay and 1 with a 1.5 second delay. Sessions would be ended when they acquire the target.
        /// </summary>
        public string ErrorlessPrompts { get; set; }

        /// <summary>
        /// Holds the last response for calculating and managing for this target. Values can be "A" (Acquired), "+", "-", "D" (Discontinue)
        /// </summary>
        public string LastResponse { get; set; }

        /// <summary>
        /// Holds the current prompt delay in SD:R, SD:R+, SD:RR targets
        /// </summary>
        public int CurrentPromptDelay { get; set; }

        /// <summary>
        /// Keeps track of the number of sequential items of "+" or "-" in which the baseline should be restarted
        /// "-" counts on the baseline then restart
        /// "+" moves the target to an expanded baseline session
        /// </summary>
        public int CurrentBaselineCount { get; set; }

        /// <summary>
        /// Flag indicating the target is closed - no more pulls for data or responses - for a target that is complete but could be repeated use this.
        /// Status will hold the reason for closing such as Aquired, Passed, Deferred etc.
        /// 
        /// If a Target is closed it is not deleted and can be restarted and or re-entered to track data
        /// </summary>
        public bool IsClosed { get; set; }

        /// <summary>
        /// The date the Target was closed
        /// </summary>       
        public DateTimeOffset ClosedDate { get; set; }

        /// <summary>
        /// A collection of Step items (toileting / shoes on and off) to be completed when running a Frequency or Timing or Rate (rate/minute) target
        /// </summary>
        public IList<Step> Steps { get; }

        /// <summary>
        /// A collection of available PromptCodes (Full Physical, +, - etc) for running SD:R, SD:RR, SD:R+ targets
        /// </summary>
        public IList<PromptCode> PromptCodes { get; }

        /// <summary>
        /// A collection of SubTarget items to be run under this target for grouping. This allows certain parent level/based targets to be grouped together and the appropriate data can be pulled
        /// </summary>       
        public IList<Target> SubTargets { get; }
        
        /// <summary>
        /// Constructor method
        /// </summary>
        /// <param name="targetId">The unique identifier</param>
        /// <param name="studentCaseId">The Student's CaseId</param>
        /// <param name="name">The name of the Target</param>
        /// <param name="htmlNotes">The notes associated with the Target</param> 
        /// <param name="programInstructions">The behind the scenes instructions for Calculating this Target</param>
        /// <param name="targetKind">The type of 'Target' (Frequency in a time window, Trials, SD:R, SD:R+, SD:RR, Rate (per minute))</param>
        /// <param name="status">The status of the Target (Active (not closed), Acquired)</param>
        /// <param name="durationInSeconds">The amount (in seconds) the target will take</param>
        /// <param name="sd">The Start of the 'Trial' (SD:R, SD:R+, SD:RR) instruction. Maximum 40 characters</param>
        /// <param name="isDeleted">Determines if the Target is deleted or not</param>
        /// <param name="errorlessPrompts">How many errorless prompts should be given prior to the student responding correctly</param>
        /// <param name="intervalScheduleId">The interval schedule associated with running or calculating</param>
        public Target(
            Guid targetId,
            Guid studentCaseId,
            string name,
            string htmlNotes,
            string programInstructions,
            int targetKind,
            int status,
            int? durationInSeconds,
            string sd,
            bool isDeleted,
            string errorlessPrompts,
            Guid? intervalScheduleId,
            bool isClosed,
            DateTime closedDate)
        {
            this.TargetId = targetId.ToString();
            this.StudentCaseId = studentCaseId.ToString();
            this.Name = name;
            this.TargetKind = targetKind;
            this.Status = status;
            this.DurationInSeconds = durationInSeconds;
            this.SD = sd;
            this.HTMLNotes = htmlNotes;
            this.ProgramInstructions = programInstructions;
            this.IsDeleted = isDeleted;
            this.ErrorlessPrompts = errorlessPrompts;
            this.IntervalScheduleId = intervalScheduleId.ToString();
            this.IsClosed = isClosed;
            this.ClosedDate = closedDate;
        }

        /// <summary>
        /// Realm empty constructor
        /// </summary>
        [Preserve]
        public Target()
        {
        }
    }
}
