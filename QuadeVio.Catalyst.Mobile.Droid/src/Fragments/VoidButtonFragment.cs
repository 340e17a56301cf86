/*
 * Five toggle tiles for recording a void: bowel movement and urination on the toilet, the same two
 * off the toilet, and no void. OnCreateView finds each tile and its image, OnViewCreated tags the
 * tiles 1 to 5 and maps those tags to the tiles, and OnResume hooks every tile's click to
 * VoidButtonPressed. A press flips the tile's Selected state, clears the tiles it excludes, copies
 * all five states into the public flags and repaints the pressed tile's image.
 */
using System;
using System.Collections.Generic;
using QuadeVio.Catalyst.Extensions;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;


namespace QuadeVio.Catalyst.Mobile.Droid.Fragments
{
    public class VoidButtonFragment : Fragment
    {
        public VoidButtonFragment()
        {
        }
        
        public VoidButtonFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// NewInstance passes no arguments, and all five flags start false.
        /// </summary>
        public static VoidButtonFragment NewInstance()
        {
            var frag = new VoidButtonFragment();
            return frag;
        }

        private LinearLayout noVoidBtn;
        private ImageView noVoidImage;
        private LinearLayout offToiletBowelMovemtnBtn;
        private ImageView offToiletImage;
        private LinearLayout offToiletUrinateBtn;
        private ImageView offToiletUrinateImage;
        private LinearLayout onToiletBowelMovemtnBtn;
        private ImageView onToiletImage;
        private LinearLayout onToiletUrinateBtn;
        private ImageView onToiletUrinateImage;

        /// <summary>
        /// Map from tag to tile: 1 and 2 are the on-toilet tiles, 3 and 4 the off-toilet tiles, and
        /// 5 is no void; SetButtonStates and RecordButtonStates reach the tiles through these keys.
        /// </summary>
        private readonly Dictionary<int, LinearLayout> voidButtons = 
            new Dictionary<int, LinearLayout>();
        /// <summary>
        /// These flags mirror the tiles' Selected states and are refreshed after every press by
        /// RecordButtonStates.
        /// </summary>
        public bool BmOff { get; set; }
        public bool BmOn { get; set; }
        public bool NoVoid { get; set; }
        public bool UriOff { get; set; }

        public bool UriOn { get; set; }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The tags are set on the tiles themselves so that VoidButtonPressed can recover the
            // key from the sender.
            this.onToiletBowelMovemtnBtn.Tag = 1;
            this.onToiletUrinateBtn.Tag = 2;
            this.offToiletBowelMovemtnBtn.Tag = 3;
            this.offToiletUrinateBtn.Tag = 4;
            this.noVoidBtn.Tag = 5;
            // Cleared first because Dictionary.Add throws on a duplicate key when the view is
            // created again.
            this.voidButtons.Clear();
            this.voidButtons.Add(1, onToiletBowelMovemtnBtn);
            this.voidButtons.Add(2, onToiletUrinateBtn);
            this.voidButtons.Add(3, offToiletBowelMovemtnBtn);
            this.voidButtons.Add(4, offToiletUrinateBtn);
            this.voidButtons.Add(5, noVoidBtn);
        }

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            // Each image is kept apart from its tile because the selection marker is drawn on the
            // image, not on the tile.
            View view = inflater.Inflate(Resource.Layout.fragment_void_button_sheet, container, false);
            noVoidBtn = (LinearLayout)view.FindViewById(Resource.Id.no_void_btn);
            noVoidImage = (ImageView) view.FindViewById(Resource.Id.no_void_image);
            offToiletUrinateBtn = (LinearLayout)view.FindViewById(Resource.Id.off_toilet_urinate_btn);
            offToiletUrinateImage = (ImageView) view.FindViewById(Resource.Id.off_toilet_urinate_image);
            offToiletBowelMovemtnBtn = (LinearLayout)view.FindViewById(Resource.Id.off_toilet_bowel_movement_btn);
            offToiletImage = (ImageView) view.FindViewById(Resource.Id.off_toilet_image);
            onToiletBowelMovemtnBtn = (LinearLayout)view.FindViewById(Resource.Id.on_toilet_bowel_movement_btn);
            onToiletImage = (ImageView) view.FindViewById(Resource.Id.on_toilet_image);
            onToiletUrinateBtn = (LinearLayout)view.FindViewById(Resource.Id.on_toilet_urinate_btn);
            onToiletUrinateImage = (ImageView) view.FindViewById(Resource.Id.on_toilet_urinate_image);
            return view;
        }

        private void RecordButtonStates()
        {
            // Each tile's View.Selected serves as its toggle state, and these flags copy it out.
            BmOn = voidButtons[1].Selected;
            UriOn = voidButtons[2].Selected;
            BmOff = voidButtons[3].Selected;
            UriOff = voidButtons[4].Selected;
            NoVoid = voidButtons[5].Selected;
        }

        private void SetButtonBackground(int id, int selectedImage)
        {
            // Keyed by the tile's resource Id rather than its tag; an Id outside the five tiles
            // changes nothing.
            switch (id)
            {
                case Resource.Id.on_toilet_bowel_movement_btn:
                    onToiletImage.SetBackgroundResource(selectedImage);
                    break;
                case Resource.Id.on_toilet_urinate_btn:
                    onToiletUrinateImage.SetBackgroundResource(selectedImage);
                    break;
                case Resource.Id.off_toilet_bowel_movement_btn:
                    offToiletImage.SetBackgroundResource(selectedImage);
                    break;
                case Resource.Id.off_toilet_urinate_btn:
                    offToiletUrinateImage.SetBackgroundResource(selectedImage);
                    break;
                case Resource.Id.no_void_btn:
                    noVoidImage.SetBackgroundResource(selectedImage);
                    break;
            }
        }

        private void SetButtonStates(int tag)
        {
            // Either on-toilet choice clears the off-toilet choices and no void, either off-toilet
            // choice clears the on-toilet ones and no void, and no void clears all four; the two
            // tiles in one group can stay selected together, and any other tag changes nothing.
            switch (tag)
            {
                case 1:
                case 2:
                    voidButtons[3].Selected = false;
                    offToiletImage.SetBackgroundResource(Resource.Drawable.not_selected);
                    voidButtons[4].Selected = false;
                    offToiletUrinateImage.SetBackgroundResource(Resource.Drawable.not_selected);
                    voidButtons[5].Selected = false;
                    noVoidImage.SetBackgroundResource(Resource.Drawable.not_selected);
                    break;
                case 3:
                case 4:
                    voidButtons[1].Selected = false;
                    onToiletImage.SetBackgroundResource(Resource.Drawable.not_selected);
                    voidButtons[2].Selected = false;
                    onToiletUrinateImage.SetBackgroundResource(Resource.Drawable.not_selected);
                    voidButtons[5].Selected = false;
                    noVoidImage.SetBackgroundResource(Resource.Drawable.not_selected);
                    break;
                case 5:
                    voidButtons[1].Selected = false;
                    onToiletImage.SetBackgroundResource(Resource.Drawable.not_selected);
                    voidButtons[2].Selected = false;
                    onToiletUrinateImage.SetBackgroundResource(Resource.Drawable.not_selected);
                    voidButtons[3].Selected = false;
                    offToiletImage.SetBackgroundResource(Resource.Drawable.not_selected);
                    voidButtons[4].Selected = false;
                    offToiletUrinateImage.SetBackgroundResource(Resource.Drawable.not_selected);
                    break;
            }
        }

        private void VoidButtonPressed(object sender, EventArgs e)
        {
            if (sender is LinearLayout buttonPressed)
            {
                // voidButtons[tag] is the pressed tile itself, so this flips its Selected state
                // before the other tiles are cleared.
                voidButtons[(int) buttonPressed.Tag].Selected = !buttonPressed.Selected;
                // Example: with on-toilet urinate (2) selected, pressing off-toilet bowel movement
                // (3) selects 3 and clears 1, 2 and 5 along with their images, and the flags
                // become BmOff true and UriOn false.
                SetButtonStates((int)buttonPressed.Tag);
                RecordButtonStates();
                // The image follows the new state: selected after switching on, not_selected after
                // switching off.
                var image = buttonPressed.Selected ? Resource.Drawable.selected : Resource.Drawable.not_selected;
                SetButtonBackground(buttonPressed.Id, image);
            }
            // Runs even when the sender is not a LinearLayout.
            MainApplication.Instance.ResetTimeout();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Detaching here pairs with the attach in OnResume, so each tile carries at most one
            // VoidButtonPressed subscription.
            if (onToiletUrinateBtn != null)
            {
                onToiletUrinateBtn.Click -= VoidButtonPressed;
            }
            if (noVoidBtn != null)
            {
                noVoidBtn.Click -= VoidButtonPressed;
            }
            if (offToiletUrinateBtn != null)
            {
                offToiletUrinateBtn.Click -= VoidButtonPressed;
            }
            if (onToiletBowelMovemtnBtn != null)
            {
                onToiletBowelMovemtnBtn.Click -= VoidButtonPressed;
            }
            if (offToiletBowelMovemtnBtn != null)
            {
                offToiletBowelMovemtnBtn.Click -= VoidButtonPressed;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Expects OnCreateView to have set all five tiles; a null tile here would throw.
            onToiletUrinateBtn.Click += VoidButtonPressed;
            noVoidBtn.Click += VoidButtonPressed;
            offToiletUrinateBtn.Click += VoidButtonPressed;
            onToiletBowelMovemtnBtn.Click += VoidButtonPressed;
            offToiletBowelMovemtnBtn.Click += VoidButtonPressed;

        }

        public override void OnDestroy()
        {
            // Disposes all ten views and clears their fields before the base teardown and this
            // fragment's own Dispose.
            this.noVoidBtn.NullSafeDispose();
            this.noVoidImage.NullSafeDispose();
            this.offToiletBowelMovemtnBtn.NullSafeDispose();
            this.offToiletImage.NullSafeDispose();
            this.offToiletUrinateBtn.NullSafeDispose();
            this.offToiletUrinateImage.NullSafeDispose();
            this.onToiletBowelMovemtnBtn.NullSafeDispose();
            this.onToiletImage.NullSafeDispose();
            this.onToiletUrinateBtn.NullSafeDispose();
            this.onToiletUrinateImage.NullSafeDispose();
            this.noVoidBtn = null;
            this.noVoidImage = null;
            this.offToiletBowelMovemtnBtn = null;
            this.offToiletImage = null;
            this.offToiletUrinateBtn = null;
            this.offToiletUrinateImage = null;
            this.onToiletBowelMovemtnBtn = null;
            this.onToiletImage = null;
            this.onToiletUrinateBtn = null;
            this.onToiletUrinateImage = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
