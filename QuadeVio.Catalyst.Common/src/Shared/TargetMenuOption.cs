/*
 * Describes one menu entry for a target and decides at construction, from the menu option and the
 * target kind, whether the entry is hidden. MenuOption lists the entries it can represent.
 */
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.Shared
{
    public class TargetMenuOption
    {
        public TargetMenuOption(string displayName, MenuOption menu, TargetKind targetKind)
        {
            DisplayName = displayName;
            Menu = menu;

            HideMenuOption(menu, targetKind);
        }

        /// <summary>
        /// HideOption becomes true only for PastData on GroupedFrequency, Interval or Frequency
        /// targets. PastData on a DTT target keeps the default false. The Notes branch only ever
        /// writes false, so Notes entries always stay visible.
        /// </summary>
        private void HideMenuOption(MenuOption menu, TargetKind targetKind)
        {
            if (menu == MenuOption.PastData)
            {
                if (targetKind == TargetKind.GroupedFrequency
                    || targetKind == TargetKind.Interval
                    || targetKind == TargetKind.Frequency)
                {
                    HideOption = true;
                }
            }

            if (menu == MenuOption.Notes)
            {
                HideOption = false;
            }
        }

        public string DisplayName { get; set; }

        public bool HideOption { get; set; }

        public MenuOption Menu { get; private set; }
    }

    public enum MenuOption
    {
        None,
        PastData,
        ProgramInstructions,
        Notes,
        NoteDetail,
        EditNote,
        PastDataSteps,
        PastDataDetail,
        PastDataList,
        RecentNotes,
        ViewNotes,
        AddNote,
        Note,
        Summary,
        Target,
        Teaching,
        ReactiveAdmin,
        EndToBaselineLearning
    }
}
