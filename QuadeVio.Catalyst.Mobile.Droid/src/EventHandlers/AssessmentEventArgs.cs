/*
 * Identifies an assessment to event handlers by id, name and kind. The preference kind is optional
 * and stays null unless it is passed.
 */
using System;
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class AssessmentEventArgs
    {
        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public AssessmentKind Kind { get; private set; }
        public PreferenceKind? PreferenceKind { get; private set; }

        public AssessmentEventArgs(Guid id, string name, AssessmentKind kind, PreferenceKind? preferenceKind = null)
        {
            Id = id;
            Name = name;
            Kind = kind;
            PreferenceKind = preferenceKind;
        }
    }
}
