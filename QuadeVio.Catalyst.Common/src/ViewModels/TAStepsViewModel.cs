/*
 * Holds per-step data for a task analysis, keyed by Guid; each entry carries a true/false state,
 * an optional prompt code id and an abbreviation.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// View model for a discrete trial-based (TA) task analysis step
    /// </summary>
    public class TAStepsViewModel
    {
        /// <summary>
        /// A public field initialised empty, so a new instance never starts with null here, though
        /// callers can replace the dictionary.
        /// </summary>
        public Dictionary<Guid, StepViewModel> Steps = new Dictionary<Guid, StepViewModel>();

        /// <summary>
        /// Individual step with overrides
        /// </summary>
        public class StepViewModel
        {
            public bool State { get; set; }

            public Guid? PromptCodeId { get; set; }

            public string Abbreviation { get; set; }
        }
    }
}
