/*
 * Guides typing of a duration into a BorderlessEntry by rewriting its Text into an "mm Min, ss
 * Sec" template on each TextChanged. OnInput reverts edits that break the template, fills in
 * placeholders and drops underscores as fields fill. It also records a cursor target, which
 * SetCursor applies on a later change. Each Text assignment raises TextChanged again, so OnInput
 * re-enters on its own output.
 */
using QuadeVio.Catalyst.CustomControls;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.XamarinBehaviors
{
    public class DurationViewMaskBehavior : Behavior<BorderlessEntry>
    {
        public static DurationViewMaskBehavior Instance = new DurationViewMaskBehavior();
        /// <summary>
        /// Static, and the cursor target and hook state are kept per entry in the maps below,
        /// keyed by each entry using this behavior.
        /// </summary>
        private static readonly Dictionary<BorderlessEntry, int> cursorPositions = new Dictionary<BorderlessEntry, int>();
        private static readonly HashSet<BorderlessEntry> registeredEntries = new HashSet<BorderlessEntry>();
        protected override void OnAttachedTo(BorderlessEntry entry)
        {
            entry.TextChanged += OnInput;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(BorderlessEntry entry)
        {
            entry.TextChanged -= OnInput;
            entry.TextChanged -= SetCursor;
            registeredEntries.Remove(entry);
            cursorPositions.Remove(entry);
            base.OnDetachingFrom(entry);
        }

        private bool PatternMatchCheck(string text)
        {
            // Accepts the template with each field as two digits, one digit, a digit with
            // underscores, or underscores, plus forms where a field has no digits.
            var pattern = "^(([0-9]\\d{1}|__|[0-9]_|[0-9]|[0-9]*__|[0-9]\\d{1}_| *) Min, ([0-9]\\d{1}|__|[0-9]_|[0-9]|[0-9]__|[0-9]\\d{1}_|) Sec|((Min, Sec)|[0-9]+ Min, Sec|Min, [0-9]+ Sec))$";
           return Regex.Match(text, pattern, RegexOptions.IgnoreCase).Success;
        }

        private void SetCursor(object sender, TextChangedEventArgs args)
        {
            var entry = sender as BorderlessEntry;
            cursorPositions.TryGetValue(entry, out int position);
            entry.CursorPosition = position;
        }

        void OnInput(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                var text = args.NewTextValue;
                var entry = (BorderlessEntry)sender;

                //handling for edit case
                if (!PatternMatchCheck(args.NewTextValue) && args.OldTextValue?.Length > 2)
                {
                    entry.Text = args.OldTextValue;
                    return;
                }

                if (text.Length == 1)
                {
                    // A first digit such as "5" becomes "5_ Min, __ Sec", with the cursor after
                    // it.
                    entry.Text = $"{text}_ Min, __ Sec";
                    cursorPositions[entry] = 1;
                }

                if (text.Contains("_"))
                {   //remove '_' from ss, if user updates second part of mm
                    if (text.Length > 1)
                    {
                        if (text[2] != '_' || text[1] != '_')
                        {
                            // Inserting a second minute digit gives "57_ Min, __ Sec", which is
                            // trimmed to "57 Min, __ Sec" with the cursor at 8, the start of the
                            // seconds.
                            if (text[2] == '_' && text[0] != '_')
                            {
                                entry.Text = $"{text.Substring(0, 2)} Min, __ Sec";
                                cursorPositions[entry] = 8;
                            }
                        }
                    }

                    //make ss 
                    if (text.Length > 1 && (text[8] != '_' && text[9] == '_' && text[8] != ' '))
                    {
                        // Typing "3" at position 8 yields "57 Min, 3__ Sec", which is rewritten as
                        // "57 Min, 3_ Sec".
                        entry.Text = $"{text.Substring(0,2)} Min, {text[8]}_ Sec";
                        cursorPositions[entry] = 9;
                    }

                    if (text.Length > 1 && text[8] != '_' && text[9] != '_' && text[8] != ' ')
                    {
                        entry.Text = $"{text.Substring(0, 2)} Min, {text.Substring(8, 2)} Sec";
                        cursorPositions[entry] = text.Length - 1;
                    }                    
                }

                // Because of this toggle, SetCursor runs on every other text change, after
                // OnInput, since it subscribes later.
                if (registeredEntries.Contains(entry))
                {
                    entry.TextChanged -= SetCursor;
                    registeredEntries.Remove(entry);
                }
                else
                {
                    entry.TextChanged += SetCursor;
                    registeredEntries.Add(entry);
                }
            }
        }
    }
}
