/*
 * Carries a spinner's selected text and its index; IsSelected is true only when the text is
 * neither null nor empty.
 */
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class SpinnerArgs
    {
        public string SelectedItem { get; private set; }

        public int Index { get; private set; }

        public bool IsSelected { get; private set; }
        public SpinnerArgs(string selected, int index)
        {
            SelectedItem = selected;
            Index = index;
            IsSelected = !string.IsNullOrEmpty(selected);
        }
    }
}
