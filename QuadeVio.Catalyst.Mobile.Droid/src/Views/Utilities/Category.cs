/*
 * Declares NotebookScreen, naming the notebook screens from a blank screen through behavior, and
 * Dimension, which selects between width and height.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Views.Utilities
{
    public enum NotebookScreen
    {
        BlankScreen,
        LessonOverview,
        LessonOverviewNoMenu,
        MultipleMomentumTarget,
        BaseTarget,
        TrialSheet,
        Documents,
        DailyNotes,
        SaveVideo,
        Behavior
    }

    public enum Dimension
    {
        Width,
        Height
    }
}
