/*
 * Builds the ordered array of prompt codes offered when scoring an accuracy target, and records a
 * chosen prompt as a scored response. The constructor loads the codes once. It takes the student's
 * prompt codes from the repository, filters them by session mode, then either replaces them with
 * the target's own code list or narrows them to student-specific or shared codes, and finally
 * orders them. ScoreTarget later indexes into that array, so a caller's index must follow the
 * order produced here.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Infrastructure.V1.Services;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;

namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
    public class TargetAccuracyStrategy : TargetStrategy
    {
        /// <summary>
        /// The following array of prompt codes is for accuracy based
        /// targets only.
        /// </summary>
        public PromptCode[] PromptCodes { get; private set; }

        /// <summary>
        /// Copied from the target at the end of LoadPromptCodes; null when the target names no
        /// independent prompt.
        /// </summary>
        public Guid? IndependentPromptCode { get; private set; }

        public TargetAccuracyStrategy(Target target) : base(target) => LoadPromptCodes();

        /// <summary>
        /// Populate the prompt code array. If the target has a list of prompts,
        /// use those. Otherwise, use the list from the prompt codes table.
        /// </summary>
        private void LoadPromptCodes()
        {
            var prompts = AppSingleton.Repository.GetPromptCodes(student);

            var filteredList = new List<PromptCode>();

            var promptFormats = AppSingleton.Repository.GetPromptScheduleCodes();
            // Only format rows for this target's prompt schedule are kept; their Position values
            // drive the ordering below when the target has an independent prompt code.
            promptFormats = promptFormats.Where(x => x.PromptScheduleId == target.PromptScheduleId).ToList();

            switch (TeachingService.Instance.SessionMode)
            {
                case SessionKind.DTT:
                    filteredList = prompts.Where(x => x.DTT).ToList();
                    break;

                case SessionKind.Baseline:
                    filteredList = prompts.Where(x => x.Baseline).ToList();
                    break;

                case SessionKind.Maintenance:
                    filteredList = prompts.Where(x => x.Maintenance).ToList();
                    break;

					// Outside DTT, Baseline and Maintenance modes the list stays empty, unless the
					// target is in a maintenance status, in which case maintenance codes are used.
					default:
					if (target.Status == (int)TargetStatus.MasteredInMaintenance ||
						target.Status == (int)TargetStatus.Maintenance)
					{
						filteredList = prompts.Where(x => x.Maintenance).ToList();
					}
					break;
            }

            // A target-specific list overrides the session-mode filtering: codes are picked by id
            // from all the student's prompts, keeping at most the first eight matches.
            if (target.PromptCodeArray != null && target.PromptCodeArray.Any())
            {
                filteredList = prompts.Where(x => target.PromptCodeArray.Contains(x.PromptCodeId))
                                             .Take(8)
                                             .ToList();
            }
            else if (student.UseStudentPromptCodes)
            {
                // Otherwise the mode-filtered list is narrowed, per the student's setting, to
                // codes tied to a student case or to codes with no student case.
                filteredList = filteredList.Where(x => x.StudentCaseId != null).ToList();
            }
            else
            {
                filteredList = filteredList.Where(x => x.StudentCaseId == null).ToList();
            }

            // For the Accuracy View, we need to show the prompt codes in a particular order.
            // The independent prompt needs to show first. Then the rest are sorted on alpha
            // after the independent. The independent may vary by target.
            var count = 0;
            if (target.IndependentPromptCode != null)
            {
                // Each code takes the Position of its matching schedule row, or its zero-based
                // place in the list if no row matches. For example, with three codes where only
                // the second lacks a row, that code gets Position 1.
                foreach (var promptCode in filteredList)
                {
                    var item = promptFormats.FirstOrDefault(x => x.PromptCodeId == promptCode.PromptCodeId);
                    promptCode.Position = item != null ? item.Position : count;
                    count++;
                }

                // Higher Position values come first.
                PromptCodes = filteredList.OrderByDescending(x => x?.Position).ToArray();
            }
            else
            {
                // Without an independent prompt code, independent codes lead and the rest follow
                // in label order.
                PromptCodes = filteredList
                                    .OrderByDescending(x => x.Independent)
                                    .ThenBy(x => x.Label)
                                    .ToArray();
            }

            IndependentPromptCode = target.IndependentPromptCode;
        }

        public void ScoreTarget(int promptIndex)
        {
            // promptIndex must lie within PromptCodes, or the array access throws.
            var prompt = PromptCodes[promptIndex];
            var promptResponse = new TargetResponse
            {
                Abbreviation = prompt.Abbreviation,
                PromptCodeId = prompt.PromptCodeId,
                IndependentResponse = prompt.Independent
            };

            var kind = TeachingService.Instance.SessionMode;
            // Targets in these statuses are recorded as DTP regardless of the current session
            // mode.
            if (target.Status == (int)TargetStatus.MasteredInMaintenanceDTP ||
                target.Status == (int)TargetStatus.Maintenance)
            {
                kind = SessionKind.DTP;
            }

            var command = new RecordAccuracy(target.TargetId, user.PortalUserId, null, prompt.PromptCodeId,
                prompt.Abbreviation, prompt.Independent, kind, student.StudentCaseId,
                student.TimeZoneOffset);

            TeachingService.Instance.ScoreTarget(command, prompt.Independent);
        }
    }
}
