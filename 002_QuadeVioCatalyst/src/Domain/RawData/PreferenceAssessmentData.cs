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
    }
}
