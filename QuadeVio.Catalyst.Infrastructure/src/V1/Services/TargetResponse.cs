/*
 * Holds one target response: whether it was independent, its prompt code id and abbreviation, and
 * a duration in seconds.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Services
{
    public class TargetResponse
    {
        public bool IndependentResponse { get; set; }

        public Guid PromptCodeId { get; set; }
        public string Abbreviation { get; set; }
        public int DurationInSeconds { get; set; }
    }
}
