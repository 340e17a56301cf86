/*
 * Holds an index, a name and a total-section flag, with no logic.
 */
using System;

namespace QuadeVio.Catalyst.Models.Algorithms.Assessments
{
    public class DurationResultSectionModel
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public bool IsTotalSection { get; set; }

    }
}
