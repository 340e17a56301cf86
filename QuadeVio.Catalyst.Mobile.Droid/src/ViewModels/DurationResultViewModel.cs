using System;
using System.Collections.Generic;
using QuadeVio.Catalyst.Domain.Assessments;

namespace QuadeVio.Catalyst.Mobile.Droid.ViewModels
{
    /// <summary>One item's result in one section (a session, or the total) of a preference assessment.</summary>
    public class DurationResultViewModel
    {
        public int? SessionIndex { get; set; }
        public Guid PreferenceItemId { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public double DurationInSeconds { get; set; }
        public float SelectedValue { get; set; }
        public float PresentedValue { get; set; }
        public float SelectedPercentage => PresentedValue > 0 ? SelectedValue / PresentedValue : 0;
    }

    /// <summary>A section of the results: the total, or one session.</summary>
    public class DurationResultSection
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public bool IsTotalSection { get; set; }
    }

    /// <summary>A completed functional analysis: its name and its sessions.</summary>
    public class FaCompletedViewModel
    {
        public string Name { get; set; }
        public IList<FuntionalAnalysisOrderedSession> Sessions { get; set; }
    }
}
