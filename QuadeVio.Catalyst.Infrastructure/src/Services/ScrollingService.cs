/*
 * Two plain data holders: a menu model that carries targets, behaviors and a user id set together
 * through its constructor, and a value type recording a momentary option's running and showing
 * flags, last shown time, kind and interval.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Shared.Enums;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Infrastructure.Services
{

    public class ScrollMenuModel
    {
        public List<Target> Targets { get; set; } = new List<Target>();
        public List<Behavior> FrequenceBehaviors { get; set; } = new List<Behavior>();
        /// <summary>
        /// The passed lists replace the default empty ones, so null arguments leave the properties
        /// null.
        /// </summary>
        public ScrollMenuModel(List<Target> targets, List<Behavior> behaviors, System.Guid userId)
        {
            Targets = targets;
            FrequenceBehaviors = behaviors;
            UserId = userId;
        }
        public System.Guid UserId { get; set; }
    }

    /// <summary>
    /// As a struct, it is copied on assignment, so changing a copy's properties leaves the original
    /// unchanged.
    /// </summary>
    public struct MomentaryOption
    {
        public bool IsRunning { get; set; }
        public System.DateTime? LastTimeShown { get; set; }
        public bool IsShowing { get; set; }
        public MomentaryKind Kind { get; set; }
        public int Interval { get; set; }
    }
}
