/*
 * Gathers the non-deleted steps of one task analysis target and the prompt codes it may be scored
 * with. Both are read from the repository once, when the model is built.
 */
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.ViewModels
{
    /// <summary>The steps of a task analysis target, in their order, and the prompt codes it is scored with.</summary>
    public class TargetAnalysisViewModel
    {
        public TargetAnalysisViewModel(Target target, Student student)
        {
            Target = target;
            StepList = AppSingleton.Repository.GetStepsForTA(target.TargetId).Where(x => !x.IsDeleted).ToList();
            var codes = AppSingleton.Repository.GetPromptCodes(student);
            var targetCodes = target.PromptCodeArray;
            // When the target lists prompt code ids, only the student's codes with those ids are
            // kept; a null or empty array keeps all of them.
            PromptCodes = targetCodes != null && targetCodes.Length > 0 ? codes.Where(x => targetCodes.Contains(x.PromptCodeId)).ToList() : codes.ToList();
        }

        public Target Target { get; }

        public IList<Step> StepList { get; }

        public IList<PromptCode> PromptCodes { get; }
    }
}
