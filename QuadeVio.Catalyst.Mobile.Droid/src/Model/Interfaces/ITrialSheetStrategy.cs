/*
 * Contract for a trial sheet source that exposes its targets and an initial date string, and
 * shifts the date through UpdateDate(int).
 */
using System.Collections.Generic;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Mobile.Droid.Fragments;

namespace QuadeVio.Catalyst.Mobile.Droid.Model.Interfaces
{
    public interface ITrialSheetStrategy
    {
        void UpdateDate(int arrow);
        IList<Target> Targets { get; }
        string InitialDate { get; }
    }
}
