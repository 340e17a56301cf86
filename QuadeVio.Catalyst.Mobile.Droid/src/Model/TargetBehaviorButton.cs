/*
 * Carries what a frequency button needs to record data: the target, behavior, student, button
 * kind, therapist, and an optional location.
 */
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public class TargetBehaviorButton
    {
        public Target Target { get; set; }
        public Behavior Behavior { get; set; }
        public Student Student { get; set; }
        public FrequencyButtonKind FrequencyButtonKind { get; set; }
        public Guid? LocationId { get; set; }
        public Guid TherapistId { get; set; }
    }
}
