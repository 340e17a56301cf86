/*
 * Plain data for showing one functional analysis: its id, name and definition text.
 */
using System;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// View model for the FunctionalAnalysis (FA) view
    /// </summary>
    public class FunctionalAnalysisViewModel
    {
        public Guid FunctionalAnalysisId { get; set; }

        public string Name { get; set; }

        public string Definition { get; set; }
    }
}
