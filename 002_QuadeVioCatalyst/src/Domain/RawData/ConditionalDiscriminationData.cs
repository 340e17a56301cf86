namespace QuadeVio.Catalyst.Domain.RawData
{
    using System.Collections.Generic;

    /// <summary>
    /// The responses recorded so far for the trials of a conditional discrimination target.
    /// </summary>
    public class ConditionalDiscriminationData
    {
        public IList<TargetConditionalDiscriminationData> TrialResponses { get; set; } = new List<TargetConditionalDiscriminationData>();
    }
}
