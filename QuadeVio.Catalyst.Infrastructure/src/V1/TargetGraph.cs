/*
 * Builds, for one target, the menus of graph choices a chart screen offers, and turns the chosen
 * options into a chart request URL. The constructor fills six option dictionaries one after
 * another. Each dictionary is keyed by display text, trimmed by the target's kind and name, and
 * paired with a default. The public GetGraphUrl fills any null or empty choice from those
 * defaults, picks the chart server from secure storage, maps the date-range label and
 * task-analysis step choices, and hands off to the private overload that writes every query
 * parameter. Option keys passed in must match the constants below exactly, because all lookups go
 * by those strings.
 */
using QuadeVio.Catalyst.Enums;
using System;
using QuadeVio.Catalyst.Domain;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Extensions;

namespace QuadeVio.Catalyst.Infrastructure.V1
{
    /// <summary>
    /// Each instance serves a single target; this class assigns its dictionaries and defaults only
    /// in the constructor.
    /// </summary>
    public class TargetGraph
    {
        /// <summary>
        /// The target whose TargetKind, Name, TargetId and StudentCaseId decide the options offered
        /// and the ids in the URL; it must be set before any Build method runs.
        /// </summary>
        Target Target;


        #region Constants 

        /// <summary>
        /// A target with exactly this name loses the trial count, therapist count and IOA overlays,
        /// plus the therapist and AM/PM splits and exclude maintenance. Unless it is Performance or
        /// VerbalPerformance, it also loses exclude low days and first trial. The comparison is an
        /// ordinal, case-sensitive string comparison.
        /// </summary>
        const string CUMULATIVE_MASTERED_TARGET_NAME = "Cumulative Mastered";

        /// <summary>
        /// Each _LBL/_OPT pair is one graph type: the label is the dictionary key shown to the user
        /// and the option is the graphMode value sent in the URL. Options may repeat across pairs
        /// (TotalDuration, AverageDuration, Default), since only keys must be unique within one
        /// dictionary.
        /// </summary>
        const string GT_PCT_CORRECT_LBL = "% Correct Responding";
        const string GT_PCT_CORRECT_OPT = "PercentCorrectResponding";
        const string GT_PROMPT_PCT_LBL = "Prompt % Distribution";
        const string GT_PROMPT_PCT_OPT = "PromptingPercentages";
        const string GT_PROMPT_COUNT_LBL = "Prompt Counts";
        const string GT_PROMPT_COUNT_OPT = "PromptingCounts";
        const string GT_TRIALS_BY_PROMPTS_LBL = "Trials By Prompts";
        const string GT_TRIALS_BY_PROMPTS_OPT = "DailyPromptCounts";
        const string GT_DAILY_PROMPT_PCT_LBL = "Daily Prompt %";
        const string GT_DAILY_PROMPT_PCT_OPT = "DailyPromptPercentage";
        const string GT_TIME_OF_DAY_LBL = "Time of Day";
        const string GT_TIME_OF_DAY_OPT = "Scatter";
        const string GT_TRANSITIONS_LBL = "Transitions";
        const string GT_TRANSITIONS_OPT = "Transitions";

        const string GT_TOTAL_DURATION_LBL = "Total Duration";
        const string GT_TOTAL_DURATION_OPT = "TotalDuration";
        const string GT_AVG_DURATION_LBL = "Average Duration";
        const string GT_AVG_DURATION_OPT = "AverageDuration";
        /// <summary>
        /// This label also appears as GT_TRIAL_COUNT_QTY_LBL, with a different option; the two
        /// never meet because Duration and Quantity targets fill separate branches.
        /// </summary>
        const string GT_TRIAL_COUNT_DURATION_LBL = "Trial Count (Frequency)";
        const string GT_TRIAL_COUNT_DURATION_OPT = "FrequencyOfDurations";
        const string GT_CUMULATIVE_DURATION_LBL = "Cumulative Duration";
        const string GT_CUMULATIVE_DURATION_OPT = "CumulativeDuration";
        const string GT_DURATION_PCT_LBL = "Duration Percentage";
        const string GT_DURATION_PCT_OPT = "DurationPercentage";
        const string GT_DURATION_BY_TRIAL_LBL = "Duration By Trial";
        const string GT_DURATION_BY_TRIAL_OPT = "DurationByTrial";

        const string GT_TOTAL_QTY_LBL = "Total Quantity";
        const string GT_TOTAL_QTY_OPT = "TotalQuantity";
        const string GT_AVG_QTY_LBL = "Average Quantity";
        const string GT_AVG_QTY_OPT = "AverageQuantity";
        const string GT_QTY_PCT_LBL = "Quantity Percentage";
        const string GT_QTY_PCT_OPT = "QuantityPercentage";
        const string GT_CUMULATIVE_QTY_LBL = "Cumulative Quantity";
        const string GT_CUMULATIVE_QTY_OPT = "CumulativeQuantity";
        const string GT_TRIAL_COUNT_QTY_LBL = "Trial Count (Frequency)";
        const string GT_TRIAL_COUNT_QTY_OPT = "QuantityCount";

        const string GT_COUNT_1MIN_LBL = "Count/Min";
        const string GT_COUNT_1MIN_OPT = "FluencyPerMin";
        const string GT_COUNT_5MIN_LBL = "Count/5 Minutes";
        const string GT_COUNT_5MIN_OPT = "FluencyPer5Min";
        const string GT_COUNT_10MIN_LBL = "Count/10 Minutes";
        const string GT_COUNT_10MIN_OPT = "FluencyPer10Min";
        const string GT_COUNT_15MIN_LBL = "Count/15 Minutes";
        const string GT_COUNT_15MIN_OPT = "FluencyPer15Min";
        const string GT_COUNT_30MIN_LBL = "Count/30 Minutes";
        const string GT_COUNT_30MIN_OPT = "FluencyPer30Min";
        const string GT_COUNT_60MIN_LBL = "Count/Hour";
        const string GT_COUNT_60MIN_OPT = "FluencyPerHour";
        const string GT_TOTAL_COUNT_LBL = "Total Count";
        const string GT_TOTAL_COUNT_OPT = "Count";

        const string GT_PCT_STEPS_CORRECT_LBL = "% Steps Correct";
        const string GT_PCT_STEPS_CORRECT_OPT = "StepsPercentage";
        const string GT_STEP_PERF_LBL = "Step Performance";
        const string GT_STEP_PERF_OPT = "StepPerformance";
        const string GT_INDV_STEPS_LBL = "Individual Steps";
        const string GT_INDV_STEPS_OPT = "IndividualSteps";

        const string GT_ACCIDENTS_VS_SUCCESSES_LBL = "Accidents vs. Successes";
        const string GT_ACCIDENTS_VS_SUCCESSES_OPT = "AccidentsSuccesses";
        const string GT_ACCIDENTS_BY_TYPE_LBL = "Accidents By Type";
        const string GT_ACCIDENTS_BY_TYPE_OPT = "AccidentsByType";
        const string GT_VOIDS_BY_TYPE_LBL = "All Voids By Type";
        const string GT_VOIDS_BY_TYPE_OPT = "VoidsByType";
        /// <summary>
        /// Sit duration graphs reuse the TotalDuration and AverageDuration options under their own
        /// labels.
        /// </summary>
        const string GT_SIT_DURATION_TOTAL_LBL = "Sit Duration - Total Per Day";
        const string GT_SIT_DURATION_TOTAL_OPT = "TotalDuration";
        const string GT_SIT_DURATION_AVERAGE_LBL = "Sit Duration - Average Per Day";
        const string GT_SIT_DURATION_AVERAGE_OPT = "AverageDuration";
        const string GT_PCT_SITS_INIT_LBL = "% of Sits Initiated";
        const string GT_PCT_SITS_INIT_OPT = "Percentage";
        const string GT_PCT_SITS_VOIDED_LBL = "% of Sits Voided";
        const string GT_PCT_SITS_VOIDED_OPT = "PercentageVoided";
        /// <summary>
        /// Offered to both Sit and Standard targets.
        /// </summary>
        const string GT_CUMULATIVE_FREQ_LBL = "Cumulative";
        const string GT_CUMULATIVE_FREQ_OPT = "CumulativeFrequency";
        const string GT_NO_VOID_FREQ_LBL = "No Void Frequency";
        const string GT_NO_VOID_FREQ_OPT = "NoVoidFrequency";

        const string GT_ALL_PROSODY_LBL = "All";
        const string GT_ALL_PROSODY_OPT = "AllProsody";
        const string GT_ARTICULATION_LBL = "Articulation";
        const string GT_ARTICULATION_OPT = "Articulation";
        const string GT_INTONATION_LBL = "Intonation";
        const string GT_INTONATION_OPT = "Intonation";
        const string GT_RHYTHM_LBL = "Rhythm";
        const string GT_RHYTHM_OPT = "Rhythm";
        const string GT_SPEED_LBL = "Speed";
        const string GT_SPEED_OPT = "Speed";
        const string GT_VOLUME_LBL = "Volume";
        const string GT_VOLUME_OPT = "Volume";

        const string GT_STANDARD_FREQ_LBL = "Standard";
        const string GT_STANDARD_FREQ_OPT = "StandardFrequency";

        const string GT_PCT_OF_INTERVALS_LBL = "% of Intervals";
        const string GT_PCT_OF_INTERVALS_OPT = "Default";

        const string GT_GROUP_PCT_LBL = "Percentage";
        const string GT_GROUP_PCT_OPT = "Default";

        /// <summary>
        /// Annotation, indicator and setting texts serve as both the keys offered to the user and
        /// the keys GetGraphUrl looks up, so a caller's dictionary must use these exact strings.
        /// Any other key is ignored, and its parameter is sent empty.
        /// </summary>
        const string A_HIDE_CONDITION_LINES = "Hide Condition Lines";
        const string A_HIDE_NOTES = "Hide Notes";

        const string TI_AVERAGE = "Average";
        const string TI_5DAVG = "5 Day Moving Average";
        const string TI_TREND = "Trend Line";
        const string TI_STD_DEV = "Standard Deviation";
        const string TI_TRIAL_COUNT = "Trial Count";
        const string TI_THERAPIST_COUNT = "Unique Therapist Count";
        const string TI_IOA = "Overlay IOA Data";

        const string S_SPLIT_BY_THERAPIST = "Split Data By Therapist";
        const string S_SPLIT_BY_AMPM = "Split Data By AM/PM";
        const string S_DATA_VALUES = "Show Data Point Values";
        const string S_EXCLUDE_MAINTENANCE = "Exclude Maintenance";
        const string S_EXCLUDE_LOW_DAYS = "Exclude Low Trial Days";
        const string S_FIRST_TRIAL = "Only Plot First Trial";
        const string S_BLACK_WHITE = "Black & White Graph";

        /// <summary>
        /// Date-range labels are the keys of DateRanges; GetGraphUrl translates the chosen label
        /// into its option, which becomes the chartRange value.
        /// </summary>
        const string DR_D1_LBL = "1D";
        const string DR_D1_OPT = "D1";
        const string DR_D5_LBL = "5D";
        const string DR_D5_OPT = "D5";
        const string DR_D14_LBL = "14D";
        const string DR_D14_OPT = "D14";
        const string DR_MTD_LBL = "MTD";
        const string DR_MTD_OPT = "MTD";
        const string DR_M1_LBL = "1M";
        const string DR_M1_OPT = "M1";
        const string DR_M3_LBL = "3M";
        const string DR_M3_OPT = "M3";
        const string DR_M6_LBL = "6M";
        const string DR_M6_OPT = "M6";
        const string DR_YTD_LBL = "YTD";
        const string DR_YTD_OPT = "YTD";
        const string DR_Y1_LBL = "1Y";
        const string DR_Y1_OPT = "Y1";
        const string DR_Y2_LBL = "2Y";
        const string DR_Y2_OPT = "Y2";
        const string DR_Y5_LBL = "5Y";
        const string DR_Y5_OPT = "Y5";
        const string DR_MAX_LBL = "MAX";
        const string DR_MAX_OPT = "MAX";

        /// <summary>
        /// Interval options are sent as the interval value without translation, so callers pass the
        /// option (for example "D") rather than the label "Daily".
        /// </summary>
        const string I_SESSION_LBL = "Session";
        const string I_SESSION_OPT = "S";
        const string I_DAY_LBL = "Daily";
        const string I_DAY_OPT = "D";
        const string I_WEEK_LBL = "Weekly";
        const string I_WEEK_OPT = "W";
        const string I_MONTH_LBL = "Monthly";
        const string I_MONTH_OPT = "M";
        const string I_YEAR_LBL = "Yearly";
        const string I_YEAR_OPT = "Y";
        #endregion


        /// <summary>
        /// Label-to-option maps (string values) and name-to-flag maps (bool values) offered for
        /// this target.
        /// </summary>
        public IDictionary<string, string> GraphTypes { get; protected set; }
        public IDictionary<string, bool> Annotations { get; protected set; }
        public IDictionary<string, bool> TechnicalIndicators { get; protected set; }
        public IDictionary<string, bool> Settings { get; protected set; }
        public IDictionary<string, string> DateRanges { get; protected set; }
        public IDictionary<string, string> Intervals { get; protected set; }

        /// <summary>
        /// Fallbacks that GetGraphUrl uses when a choice is null (or, for strings, empty).
        /// DefaultGraphType and DefaultInterval hold option values, while DefaultDateRangeLabel
        /// holds a label; each matches how that choice is later resolved.
        /// </summary>
        public string DefaultGraphType { get; protected set; }
        public IDictionary<string, bool> DefaultAnnotations { get; protected set; }
        public IDictionary<string, bool> DefaultTechnicalIndicators { get; protected set; }
        public IDictionary<string, bool> DefaultSettings { get; protected set; }
        public string DefaultDateRangeLabel { get; protected set; }
        public string DefaultInterval { get; protected set; }

        /// <summary>
        /// Each access loads the student again through the repository, by Target.StudentCaseId.
        /// </summary>
        public bool StudentIsUsingTeachingSessions
        {
            get { return AppSingleton.Repository.Get<Student>(Target.StudentCaseId).IsUsingTeachingSessions; }
        }

        /// <summary>
        /// Target is assigned first because every Build method reads it. The builds do not depend
        /// on each other, so their order only affects when the repository calls happen (the
        /// task-analysis steps and the student lookup).
        /// </summary>
        public TargetGraph(Target target)
        {
            Target = target;
            BuildGraphTypes();
            BuildAnnotations();
            BuildTechnicalIndicators();
            BuildSettings();
            BuildDateRanges();
            BuildIntervals();
        }

        /// <summary>
        /// Chooses graph types by TargetKind, which is stored as an int and compared against the
        /// cast enum. Every branch adds Time of Day. A kind matching no branch leaves the
        /// dictionary empty. Dictionary.Add throws on a repeated key, so labels within one branch
        /// must stay distinct.
        /// </summary>
        void BuildGraphTypes()
        {
            GraphTypes = new Dictionary<string, string>();

            if (Target.TargetKind == (int)TargetKind.Performance || Target.TargetKind == (int)TargetKind.VerbalPerformance)
            {
                GraphTypes.Add(GT_PCT_CORRECT_LBL, GT_PCT_CORRECT_OPT);
                GraphTypes.Add(GT_PROMPT_PCT_LBL, GT_PROMPT_PCT_OPT);
                GraphTypes.Add(GT_PROMPT_COUNT_LBL, GT_PROMPT_COUNT_OPT);
                GraphTypes.Add(GT_TRIALS_BY_PROMPTS_LBL, GT_TRIALS_BY_PROMPTS_OPT);
                GraphTypes.Add(GT_DAILY_PROMPT_PCT_LBL, GT_DAILY_PROMPT_PCT_OPT);
                GraphTypes.Add(GT_TIME_OF_DAY_LBL, GT_TIME_OF_DAY_OPT);
                // Transitions is offered only when the target's ErrorlessPrompts is neither null
                // nor empty.
                if (!String.IsNullOrEmpty(Target.ErrorlessPrompts))
                {
                    GraphTypes.Add(GT_TRANSITIONS_LBL, GT_TRANSITIONS_OPT);
                }
            }
            else if (Target.TargetKind == (int)TargetKind.Duration)
            {
                GraphTypes.Add(GT_TOTAL_DURATION_LBL, GT_TOTAL_DURATION_OPT);
                GraphTypes.Add(GT_AVG_DURATION_LBL, GT_AVG_DURATION_OPT);
                GraphTypes.Add(GT_TRIAL_COUNT_DURATION_LBL, GT_TRIAL_COUNT_DURATION_OPT);
                GraphTypes.Add(GT_DURATION_PCT_LBL, GT_DURATION_PCT_OPT);
                GraphTypes.Add(GT_DURATION_BY_TRIAL_LBL, GT_DURATION_BY_TRIAL_OPT);
                GraphTypes.Add(GT_TIME_OF_DAY_LBL, GT_TIME_OF_DAY_OPT);
            }
            else if (Target.TargetKind == (int)TargetKind.Quantity)
            {
                GraphTypes.Add(GT_TOTAL_QTY_LBL, GT_TOTAL_QTY_OPT);
                GraphTypes.Add(GT_AVG_QTY_LBL, GT_AVG_QTY_OPT);
                GraphTypes.Add(GT_QTY_PCT_LBL, GT_QTY_PCT_OPT);
                GraphTypes.Add(GT_CUMULATIVE_QTY_LBL, GT_CUMULATIVE_QTY_OPT);
                GraphTypes.Add(GT_TRIAL_COUNT_QTY_LBL, GT_TRIAL_COUNT_QTY_OPT);
                GraphTypes.Add(GT_TIME_OF_DAY_LBL, GT_TIME_OF_DAY_OPT);
            }
            else if (Target.TargetKind == (int)TargetKind.Count)
            {
                GraphTypes.Add(GT_COUNT_1MIN_LBL, GT_COUNT_1MIN_OPT);
                GraphTypes.Add(GT_COUNT_5MIN_LBL, GT_COUNT_5MIN_OPT);
                GraphTypes.Add(GT_COUNT_10MIN_LBL, GT_COUNT_10MIN_OPT);
                GraphTypes.Add(GT_COUNT_15MIN_LBL, GT_COUNT_15MIN_OPT);
                GraphTypes.Add(GT_COUNT_30MIN_LBL, GT_COUNT_30MIN_OPT);
                GraphTypes.Add(GT_COUNT_60MIN_LBL, GT_COUNT_60MIN_OPT);
                GraphTypes.Add(GT_TOTAL_COUNT_LBL, GT_TOTAL_COUNT_OPT);
                GraphTypes.Add(GT_TOTAL_DURATION_LBL, GT_TOTAL_DURATION_OPT);
                GraphTypes.Add(GT_AVG_DURATION_LBL, GT_AVG_DURATION_OPT);
                GraphTypes.Add(GT_TIME_OF_DAY_LBL, GT_TIME_OF_DAY_OPT);
            }
            else if (Target.TargetKind == (int)TargetKind.TaskAnalysis)
            {
                GraphTypes.Add(GT_PCT_STEPS_CORRECT_LBL, GT_PCT_STEPS_CORRECT_OPT);
                GraphTypes.Add(GT_STEP_PERF_LBL, GT_STEP_PERF_OPT);
                GraphTypes.Add(GT_INDV_STEPS_LBL, GT_INDV_STEPS_OPT);
                GraphTypes.Add(GT_TIME_OF_DAY_LBL, GT_TIME_OF_DAY_OPT);

                // Each task-analysis step adds its own graph type after the fixed four, numbered
                // from 1 in the order the repository returns the steps, with the step id string as
                // the option. The number prefix keeps keys distinct even when step names repeat or
                // are cut by TruncateTextWithElipsis(40) to the same text. GetGraphUrl recognises
                // these options by parsing them as a Guid.
                var steps = AppSingleton.Repository.GetStepsForTA(Target.TargetId);
                var stepCount = 1;
                foreach (var step in steps)
                {
                    GraphTypes.Add($"Step {stepCount++}: {step.Name.TruncateTextWithElipsis(40)}", step.StepId.ToString());
                }
            }
            else if (Target.TargetKind == (int)TargetKind.Sit)
            {
                GraphTypes.Add(GT_ACCIDENTS_VS_SUCCESSES_LBL, GT_ACCIDENTS_VS_SUCCESSES_OPT);
                GraphTypes.Add(GT_ACCIDENTS_BY_TYPE_LBL, GT_ACCIDENTS_BY_TYPE_OPT);
                GraphTypes.Add(GT_VOIDS_BY_TYPE_LBL, GT_VOIDS_BY_TYPE_OPT);
                GraphTypes.Add(GT_SIT_DURATION_TOTAL_LBL, GT_SIT_DURATION_TOTAL_OPT);
                GraphTypes.Add(GT_SIT_DURATION_AVERAGE_LBL, GT_SIT_DURATION_AVERAGE_OPT);
                GraphTypes.Add(GT_TIME_OF_DAY_LBL, GT_TIME_OF_DAY_OPT);
                GraphTypes.Add(GT_PCT_SITS_INIT_LBL, GT_PCT_SITS_INIT_OPT);
                GraphTypes.Add(GT_PCT_SITS_VOIDED_LBL, GT_PCT_SITS_VOIDED_OPT);
                GraphTypes.Add(GT_CUMULATIVE_FREQ_LBL, GT_CUMULATIVE_FREQ_OPT);
                GraphTypes.Add(GT_NO_VOID_FREQ_LBL, GT_NO_VOID_FREQ_OPT);
            }
            else if (Target.TargetKind == (int)TargetKind.Prosody)
            {
                GraphTypes.Add(GT_ALL_PROSODY_LBL, GT_ALL_PROSODY_OPT);
                GraphTypes.Add(GT_ARTICULATION_LBL, GT_ARTICULATION_OPT);
                GraphTypes.Add(GT_INTONATION_LBL, GT_INTONATION_OPT);
                GraphTypes.Add(GT_RHYTHM_LBL, GT_RHYTHM_OPT);
                GraphTypes.Add(GT_SPEED_LBL, GT_SPEED_OPT);
                GraphTypes.Add(GT_VOLUME_LBL, GT_VOLUME_OPT);
                GraphTypes.Add(GT_TIME_OF_DAY_LBL, GT_TIME_OF_DAY_OPT);
            }
            else if (Target.TargetKind == (int)TargetKind.Standard)
            {
                GraphTypes.Add(GT_STANDARD_FREQ_LBL, GT_STANDARD_FREQ_OPT);
                GraphTypes.Add(GT_CUMULATIVE_FREQ_LBL, GT_CUMULATIVE_FREQ_OPT);
                GraphTypes.Add(GT_TIME_OF_DAY_LBL, GT_TIME_OF_DAY_OPT);
            }
            else if (Target.TargetKind == (int)TargetKind.Interval)
            {
                GraphTypes.Add(GT_PCT_OF_INTERVALS_LBL, GT_PCT_OF_INTERVALS_OPT);
                GraphTypes.Add(GT_TIME_OF_DAY_LBL, GT_TIME_OF_DAY_OPT);
            }
            else if (Target.TargetKind == (int)TargetKind.GroupMultipleTrials)
            {
                GraphTypes.Add(GT_GROUP_PCT_LBL, GT_GROUP_PCT_OPT);
                GraphTypes.Add(GT_TIME_OF_DAY_LBL, GT_TIME_OF_DAY_OPT);
            }

            // Takes the option of the first entry the dictionary enumerates. With an empty
            // dictionary, FirstOrDefault returns a default pair whose Value is null, so
            // DefaultGraphType is null.
            DefaultGraphType = GraphTypes.FirstOrDefault().Value;
        }

        /// <summary>
        /// Both annotations are offered for every target and start off.
        /// </summary>
        void BuildAnnotations()
        {
            Annotations = new Dictionary<string, bool>
            {
                { A_HIDE_CONDITION_LINES, false },
                { A_HIDE_NOTES, false },
            };
            // DefaultAnnotations and Annotations are the same dictionary object, so a change made
            // through either is seen through both; the indicator and setting defaults below work
            // the same way.
            DefaultAnnotations = Annotations;
        }

        void BuildTechnicalIndicators()
        {
            // These four overlays are offered for every target; the rest depend on kind and name.
            TechnicalIndicators = new Dictionary<string, bool>
            {
                { TI_AVERAGE, false },
                { TI_5DAVG, false },
                { TI_TREND, false },
                { TI_STD_DEV, false },
            };

            // Trial count and therapist count are left out for Sit targets and for the Cumulative
            // Mastered target.
            if (Target.TargetKind != (int)TargetKind.Sit && Target.Name != CUMULATIVE_MASTERED_TARGET_NAME)
            {
                TechnicalIndicators.Add(TI_TRIAL_COUNT, false);
                TechnicalIndicators.Add(TI_THERAPIST_COUNT, false);
            }

            // IOA overlay for every target except the one named Cumulative Mastered.
            if (Target.Name != CUMULATIVE_MASTERED_TARGET_NAME)
            {
                TechnicalIndicators.Add(TI_IOA, false);
            }

            DefaultTechnicalIndicators = TechnicalIndicators;
        }

        void BuildSettings()
        {
            Settings = new Dictionary<string, bool>();

            // The therapist and AM/PM splits follow the same rule as the trial and therapist
            // counts.
            if (Target.TargetKind != (int)TargetKind.Sit && Target.Name != CUMULATIVE_MASTERED_TARGET_NAME)
            {
                Settings.Add(S_SPLIT_BY_THERAPIST, false);
                Settings.Add(S_SPLIT_BY_AMPM, false);
            }

            // Data point values and, below, black & white are offered for every target.
            Settings.Add(S_DATA_VALUES, false);

            if (Target.Name != CUMULATIVE_MASTERED_TARGET_NAME)
            {
                Settings.Add(S_EXCLUDE_MAINTENANCE, false);
            }

            // Added whenever the name differs from Cumulative Mastered; a Performance or
            // VerbalPerformance target keeps them even with that name.
            if ((Target.TargetKind == (int)TargetKind.Performance || Target.TargetKind == (int)TargetKind.VerbalPerformance) || (Target.Name != CUMULATIVE_MASTERED_TARGET_NAME))
            {
                Settings.Add(S_EXCLUDE_LOW_DAYS, false);
                Settings.Add(S_FIRST_TRIAL, false);
            }

            Settings.Add(S_BLACK_WHITE, false);

            DefaultSettings = Settings;
        }

        void BuildDateRanges()
        {
            // Every target gets the full set of ranges.
            DateRanges = new Dictionary<string, string>
            {
                { DR_D1_LBL, DR_D1_OPT },
                { DR_D5_LBL, DR_D5_OPT },
                { DR_D14_LBL, DR_D14_OPT },
                { DR_MTD_LBL, DR_MTD_OPT },
                { DR_M1_LBL, DR_M1_OPT },
                { DR_M3_LBL, DR_M3_OPT },
                { DR_M6_LBL, DR_M6_OPT },
                { DR_YTD_LBL, DR_YTD_OPT },
                { DR_Y1_LBL, DR_Y1_OPT },
                { DR_Y2_LBL, DR_Y2_OPT },
                { DR_Y5_LBL, DR_Y5_OPT },
                { DR_MAX_LBL, DR_MAX_OPT },
            };
            // The default is stored as the label "3M" because GetGraphUrl maps labels to options
            // through DateRanges.
            DefaultDateRangeLabel = DR_M3_LBL;
        }

        void BuildIntervals()
        {
            Intervals = new Dictionary<string, string>();
            // Session is listed first, and only when the student uses teaching sessions; this
            // check costs one repository lookup.
            if (StudentIsUsingTeachingSessions) 
            {
                Intervals.Add(I_SESSION_LBL, I_SESSION_OPT);
            }
            
            Intervals.Add(I_DAY_LBL, I_DAY_OPT);
            Intervals.Add(I_WEEK_LBL, I_WEEK_OPT);
            Intervals.Add(I_MONTH_LBL, I_MONTH_OPT);
            Intervals.Add(I_YEAR_LBL, I_YEAR_OPT);
            // Daily is the default, stored as its option "D" because intervals are sent
            // untranslated.
            DefaultInterval = I_DAY_OPT;
        }

        /// <summary>
        /// Resolves each choice to a concrete value and delegates to the private overload. String
        /// choices fall back to defaults when null or empty, but dictionary choices fall back only
        /// when null. An empty dictionary is used as given and sends every one of its flags empty.
        /// resolutionMultiplier is passed through unchanged.
        /// </summary>
        public async Task<string> GetGraphUrl(
            string brokerUrl,
            string selectedGraphType,
            IDictionary<string, bool> selectedAnnotations, 
            IDictionary<string, bool> selectedTechnicalIndicators,
            IDictionary<string, bool> selectedSettings,
            string selectedDateRange,
            string selectedInterval,
            int resolutionMultiplier)
        {
            var serverAddress = "https://secure.charting.example";

            // SecureStorage.GetAsync returns null when the key was never stored; that, like any
            // unrecognised value, keeps the default address.
            var env = await SecureStorage.GetAsync("Environment");
            if (env == "Environment-QA")
            {
                serverAddress = "https://qa.charting.example";
            }
            else if (env == "Environment-Staging")
            {
                serverAddress = "https://staging.charting.example";
            }
            // A server address stored under ServerAddress overrides the environment-based choice
            // outright; only a missing value leaves that choice in place.
            serverAddress = await SecureStorage.GetAsync(Shared.ApiKeys.ServerAddress) ?? serverAddress;

            var baseUrl = serverAddress;

            var graphType = DefaultGraphType;
            if (!String.IsNullOrEmpty(selectedGraphType))
            {
                graphType = selectedGraphType;
            }

            var annotations = selectedAnnotations ?? DefaultAnnotations;

            var technicalIndicators = selectedTechnicalIndicators ?? DefaultTechnicalIndicators;

            var settings = selectedSettings ?? DefaultSettings;

            // dateRange is a label until the TryGetValue below; for example "1Y" becomes "Y1", and
            // the default "3M" becomes "M3".
            var dateRange = DefaultDateRangeLabel;
            if (!String.IsNullOrEmpty(selectedDateRange))
            {
                dateRange = selectedDateRange;
            }
            // An unknown label, including an option passed by mistake such as "M3", fails the
            // lookup and sets dateRange to null. String.Format then writes an empty chartRange.
            DateRanges.TryGetValue(dateRange, out dateRange);

            // The interval is not looked up in Intervals; whatever string the caller gives is sent
            // as is.
            var interval = DefaultInterval;
            if (!String.IsNullOrEmpty(selectedInterval))
            {
                interval = selectedInterval;
            }

            // Step graph types carry a step id as their option, so any choice that parses as a
            // Guid is sent as graphMode SpecificStep, with that id as stepId. Otherwise TryParse
            // leaves stepId at Guid.Empty. The null check covers a target whose kind produced no
            // default graph type.
            var stepId = Guid.Empty;
            if (graphType != null && Guid.TryParse(graphType, out stepId))
            {
                graphType = "SpecificStep";
            }

            return GetGraphUrl(baseUrl, graphType, annotations, technicalIndicators, settings, dateRange, interval, stepId, resolutionMultiplier);
        }

        /// <summary>
        /// Joins the base address with fixed fragments filled in by String.Format. Every parameter
        /// is always present: a flag whose key is missing from its dictionary is written empty
        /// rather than dropped. For example, a Sit target's default indicators give showTrialCount=
        /// and showTherapistCount= with nothing after them. Bool flags are written through
        /// bool.ToString, as True or False.
        /// </summary>
        string GetGraphUrl(string baseUrl, 
                           string graphType, 
                           IDictionary<string, bool> annotations,
                           IDictionary<string, bool> technicalIndicators,
                           IDictionary<string, bool> settings,
                           string dateRange,
                           string interval,
                           Guid stepId,
                           int resolutionMultiplier)
        {
            // The target and student case ids fill placeholders 0 and 1; stepId fills placeholder
            // 2 and is written empty when it is Guid.Empty.
            var targetId = Target.TargetId.ToString();
            var studentCaseId = Target.StudentCaseId.ToString();

            // Every parameter in this template other than the three placeholders is sent with the
            // same value on every request.
            string endpointUrl = "/Charting/TargetChart?targetId={0}&programId=&studentCaseId={1}&stepId={2}&behaviorId=undefined&scatterRange24=undefined&save=false&pdf=false&graphKind=Target&&startDate=&yAxisValue=0&mergeData=false&endDate=TimeStamp=5844";
            string resolutionEndpoint = "&ResolutionMultiplier={0}";
            string graphTypeEndpoint = "&graphMode={0}";
            string annotationEndpoint = "&hideConditionLines={0}&hideNotes={1}";
            // The seven placeholders take, in order, TI_AVERAGE, TI_5DAVG, TI_TREND, TI_STD_DEV,
            // TI_TRIAL_COUNT, TI_THERAPIST_COUNT and TI_IOA, so the argument order below must
            // match.
            string technicalIndicatorsEndpoint = "&showAverage={0}&sma={1}&trend={2}&stdev={3}&showTrialCount={4}&showTherapistCount={5}&overlayIOA={6}";
            // The seven placeholders take the settings in the order listed below; S_BLACK_WHITE
            // fills apaStyle.
            string settingsEndpoint = "&splitByTherapist={0}&splitAmPm={1}&showValueAtPoint={2}&excludeMaintenance={3}&excludeLowTrials={4}&firstTrials={5}&apaStyle={6}";
            string dateRangeEndpoint = "&chartRange={0}";
            string intervalEndpoint = "&interval={0}";

            return baseUrl +
                         String.Format(endpointUrl, targetId, studentCaseId, stepId == Guid.Empty ? String.Empty : stepId.ToString()) +
                         String.Format(resolutionEndpoint, resolutionMultiplier) +
                         String.Format(graphTypeEndpoint, graphType) +
                         String.Format(annotationEndpoint, 
                                       annotations.ContainsKey(A_HIDE_CONDITION_LINES) ? annotations[A_HIDE_CONDITION_LINES].ToString() : String.Empty,
                                       annotations.ContainsKey(A_HIDE_NOTES) ? annotations[A_HIDE_NOTES].ToString() : String.Empty) +
                         String.Format(technicalIndicatorsEndpoint, 
                                       technicalIndicators.ContainsKey(TI_AVERAGE) ? technicalIndicators[TI_AVERAGE].ToString() : String.Empty,
                                       technicalIndicators.ContainsKey(TI_5DAVG) ? technicalIndicators[TI_5DAVG].ToString() : String.Empty,
                                       technicalIndicators.ContainsKey(TI_TREND) ? technicalIndicators[TI_TREND].ToString() : String.Empty,
                                       technicalIndicators.ContainsKey(TI_STD_DEV) ? technicalIndicators[TI_STD_DEV].ToString() : String.Empty,
                                       technicalIndicators.ContainsKey(TI_TRIAL_COUNT) ? technicalIndicators[TI_TRIAL_COUNT].ToString() : String.Empty,
                                       technicalIndicators.ContainsKey(TI_THERAPIST_COUNT) ? technicalIndicators[TI_THERAPIST_COUNT].ToString() : String.Empty,
                                       technicalIndicators.ContainsKey(TI_IOA) ? technicalIndicators[TI_IOA].ToString() : String.Empty) +
                         String.Format(settingsEndpoint, 
                                       settings.ContainsKey(S_SPLIT_BY_THERAPIST) ? settings[S_SPLIT_BY_THERAPIST].ToString() : String.Empty,
                                       settings.ContainsKey(S_SPLIT_BY_AMPM) ? settings[S_SPLIT_BY_AMPM].ToString() : String.Empty,
                                       settings.ContainsKey(S_DATA_VALUES) ? settings[S_DATA_VALUES].ToString() : String.Empty,
                                       settings.ContainsKey(S_EXCLUDE_MAINTENANCE) ? settings[S_EXCLUDE_MAINTENANCE].ToString() : String.Empty,
                                       settings.ContainsKey(S_EXCLUDE_LOW_DAYS) ? settings[S_EXCLUDE_LOW_DAYS].ToString() : String.Empty,
                                       settings.ContainsKey(S_FIRST_TRIAL) ? settings[S_FIRST_TRIAL].ToString() : String.Empty,
                                       settings.ContainsKey(S_BLACK_WHITE) ? settings[S_BLACK_WHITE].ToString() : String.Empty) +
                         String.Format(dateRangeEndpoint, dateRange) +
                         String.Format(intervalEndpoint, interval);
        }


    }
}
