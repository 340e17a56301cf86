/*
 * Plain data summarising one assessment: its id, name and kind, plus a preference kind that may be
 * left unset.
 */
using QuadeVio.Catalyst.Enums;
using System;

namespace QuadeVio.Catalyst.ViewModels
{
    public class AssessmentSummary
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public AssessmentKind Kind { get; set; }
        public PreferenceKind? PreferenceKind { get; set; }
    }
}
