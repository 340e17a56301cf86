/*
 * Lists targets for a momentum session, each row showing program, name and definition, plus a
 * prompt button when scoreMomentum is set. The prompt button opens a popup of "N/A" followed by
 * the student's maintenance prompt-code abbreviations, and the chosen code is written to the
 * target's SelectedPromptCode. Each position keeps its own inflated view for the adapter's
 * lifetime instead of recycling, so each button's text and its animation survive scrolling.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{

    public class MomentumAdapter : BaseAdapter
    {
        /// <summary>
        /// Maintenance prompt codes in repository order; promptCodeList holds their abbreviations
        /// in the same order, so menu item i after "N/A" maps to promptCodes[i - 1].
        /// </summary>
        private readonly List<PromptCode> promptCodes = new List<PromptCode>();
        /// <summary>
        /// One view and one prompt button per position, created on first bind and reused
        /// thereafter; convertView is never used.
        /// </summary>
        private readonly Dictionary<int, View> views = new Dictionary<int, View>();
        private readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();
        Activity context;
        Student student;
        bool scoreMomentum = false;

        List<string> promptCodeList = new List<string>();
        public Target[] Targets { get; set; }
        public override int Count => Targets.Count();

        public MomentumAdapter()
        {
        }

        public MomentumAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public MomentumAdapter(Activity context, Student student, bool scoreMomentum, Target[] targets)
        {
            this.context = context;
            this.student = student;
            this.scoreMomentum = scoreMomentum;
            Targets = targets;
            foreach (var target in targets) target.SelectedPromptCode = null; // each row starts at "N/A", as its button shows

            promptCodes = AppSingleton.Repository.GetPromptCodes(student).Where(x => x.Maintenance).ToList();
            foreach (var code in promptCodes)
            {
                promptCodeList.Add(code.Abbreviation);
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = null;

            // The click handler, Tag and starting text are set only when the view is created, so a
            // later bind leaves the button's chosen text alone.
            if (!views.ContainsKey(position))
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.momentum_session_item, parent, false);

                // setup prompt button
                var promptButton = view.FindViewById<Button>(Resource.Id.promptButton);
                promptButton.Click += MenuClick;

                promptButton.Text = "N/A";
                promptButton.Tag = position;
                buttons.Add(position, promptButton);
                views.Add(position, view);

                var definitionLabel = view.FindViewById<TextView>(Resource.Id.behaviorDefinitionLabel);

                // Definitions longer than 120 characters scroll left by seven pixels per character
                // over seven seconds, repeating 50 times; a 150-character definition moves 1050
                // pixels.
                var textLength = (Targets[position].SD ?? "").Trim().Length;
                if (textLength > 120)
                {
                    var fontSize = definitionLabel.TextSize;
                    TranslateAnimation animation = new TranslateAnimation(0, 0 - (textLength * 7), 0, 0)
                    {
                        Duration = 7000,
                        RepeatCount = 50
                    };
                    definitionLabel.StartAnimation(animation);
                }
            }
            else
            {
                view = views[position];
            }

            if (scoreMomentum)
            {
                view.FindViewById<Button>(Resource.Id.promptButton).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<Button>(Resource.Id.promptButton).Visibility = ViewStates.Gone;
            }

            var target = Targets[position];

            var momentaryDefinition = (target.SD ?? "").Trim();

            // An empty or whitespace-only definition shows "-none-".
            view.FindViewById<TextView>(Resource.Id.behaviorDefinitionLabel).Text = string.IsNullOrEmpty(momentaryDefinition) ? "-none-" : momentaryDefinition;
            view.FindViewById<TextView>(Resource.Id.programLabel).Text = target.ProgramName;
            view.FindViewById<TextView>(Resource.Id.behaviorLabel).Text = target.Name;

            return view;
        }

        public void MenuClick(object sender, EventArgs args)
        {

            var promptButton = (Button)sender;
            var index = (int)promptButton.Tag;

            var options = new[] { "N/A" };
            var list = options.Concat(promptCodeList);
            var strings = list.ToArray();

            var popup = new PopupMenu(context, promptButton);
            // Item ids equal the index in strings and the order is index + 1, so "N/A" is id 0 and
            // the first prompt code is id 1.
            for (var i = 0; i < strings.Count(); i++)
            {
                popup.Menu.Add(0, i, i + 1, strings[i]);
            }

            popup.Show();

            // Id 0 clears the prompt code; any other id maps back to promptCodes[id - 1], so id 2
            // selects the second maintenance code.
            void handler(object s, PopupMenu.MenuItemClickEventArgs a)
            {
                var p = a.Item.ItemId - 1;

                if (a.Item.ItemId == 0)
                {
                    Targets[index].SelectedPromptCode = null;
                }
                else
                {
                    Targets[index].SelectedPromptCode = promptCodes[p];
                }

                promptButton.Text = a.Item.ToString();

                // The handler removes itself after one selection; a new popup and handler are
                // built on each button click.
                popup.MenuItemClick -= handler;
            }

            popup.MenuItemClick += handler;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
