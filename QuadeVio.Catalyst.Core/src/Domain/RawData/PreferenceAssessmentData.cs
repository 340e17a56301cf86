namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using QuadeVio.Catalyst.Enums;

    /// <summary>
    /// The preference assessment session being run and how it is measured.
    /// </summary>
    public class PreferenceAssessmentData
    {
        public Guid SessionId { get; set; }

        public MeasurementType Measurement { get; set; }

        /// <summary>The data recorded for the assessment's items so far.</summary>
        public System.Collections.Generic.IEnumerable<PreferenceItemData> PreferenceItemData { get; set; }
    }
}
