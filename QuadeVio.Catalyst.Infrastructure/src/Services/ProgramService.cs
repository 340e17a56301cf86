/*
 * Turns a student case's targets into a set of program names for one session kind. Generalization,
 * baseline and acquisition (teaching) targets are fetched by status and maintenance targets by their own query;
 * acquisition narrows to a session group when one is given. The names are sorted and deduplicated
 * into a dictionary whose values are all true.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class ProgramService : IProgramService
    {
        /// <summary>
        /// Replaced with a new dictionary on every GetPrograms call, so a dictionary returned
        /// earlier is not changed by a later call.
        /// </summary>
        Dictionary<string, bool> programList;
        IUnitOfWork unitOfWork;

        public ProgramService(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
        }

        public Dictionary<string, bool> GetPrograms(Guid studentCaseId, SessionGroup sessionGroup, SessionKind sessionKind)
        {
            IList<Target> targets = null;

            if (sessionKind == SessionKind.Generalization)
            {
                targets = unitOfWork.TargetRepository.GetTargetsByStatus(TargetStatus.InGeneralization, studentCaseId);
            }

            if (sessionKind == SessionKind.Maintenance)
            {
                targets = unitOfWork.TargetRepository.GetAllMaintenanceTargets(studentCaseId);
            }

            if (sessionKind == SessionKind.Baseline)
            {
                targets = unitOfWork.TargetRepository.GetTargetsByStatus(TargetStatus.Baseline, studentCaseId);
            }

            // Teaching is the kind of the All Targets playlist and of the student's session groups.
            if (sessionKind == SessionKind.Acquisition || sessionKind == SessionKind.Teaching)
            {
                if (sessionGroup == null)
                {
                    targets = unitOfWork.TargetRepository.GetTargetsByStatus(TargetStatus.InAcquisition, studentCaseId);
                }
                else
                {
                    targets = unitOfWork.TargetRepository.GetTargetsByStatusAndGroup(TargetStatus.InAcquisition, studentCaseId, sessionGroup.SessionGroupId);
                }
            }

            // Only the handled kinds assign targets. For any other kind, targets is still
            // null here and Select throws.
            var ProgramNamesDistilled = targets
                                              .Select(x => x.ProgramName)
                                              .OrderBy(x => x);

            programList = new Dictionary<string, bool>();

            // The Where is evaluated lazily inside the loop, so ContainsKey sees names already
            // added and skips repeats. For example, the sorted names Art, Math, Math add Art and
            // Math once each.
            foreach (var program in ProgramNamesDistilled.Where(program => !programList.ContainsKey(program)))
            {
                programList.Add(program, true);
            }

            return programList;
        }
    }
}
