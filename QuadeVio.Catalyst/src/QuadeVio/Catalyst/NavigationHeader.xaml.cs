/*
 * Drives a header row whose left, centre and right elements are labels and an image that the
 * markup declares hidden. Each bindable property's change callback copies its new value into those
 * elements and decides whether they are visible. Text properties show their element only for
 * non-empty text. Command properties attach the command to tap recognizers and hide the element
 * when it cannot run. The image flag swaps the right label for the image. All callbacks write the
 * same IsVisible flags, so the last one to run decides what shows: text set after a non-runnable
 * command shows that button again.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopNavigationHeader : Grid
    {
        public TopNavigationHeader()
        {
            // Creates LeftButton, CenterLabel and the other named elements, so it must run before
            // any property callback touches them.
            InitializeComponent();
        }

        /// <summary>
        /// Null and empty text both hide the element; any other string, even a single space, shows
        /// it.
        /// </summary>
        static void SetVisibleIfNotEmpty(VisualElement element, string value)
        {
            element.IsVisible = !String.IsNullOrEmpty(value);
        }

        public static readonly BindableProperty LeftButtonTextProperty =
                BindableProperty.Create("LeftButtonText", typeof(string), typeof(TopNavigationHeader), "", BindingMode.OneWay, null, LeftButtonTextChanged);

        public string LeftButtonText
        {
            get
            {
                return GetValue(LeftButtonTextProperty).ToString();
            }
            set
            {
                SetValue(LeftButtonTextProperty, value);
            }
        }

        /// <summary>
        /// Both the label's Text and its visibility follow the new value, so setting "Back" shows
        /// the label and setting "" hides it again.
        /// </summary>
        private static void LeftButtonTextChanged(BindableObject header, object oldValue, object newValue)
        {
            var self = (TopNavigationHeader)header;
            var text = (string)newValue;
            self.LeftButton.Text = text;
            SetVisibleIfNotEmpty(self.LeftButton, text);
        }

        public static readonly BindableProperty LeftButtonCommandProperty =
            BindableProperty.Create(nameof(LeftButtonCommand), typeof(Command), typeof(TopNavigationHeader), null, BindingMode.OneWay, null, LeftButtonCommandChanged);

        public Command LeftButtonCommand {
            get
            {
                return (Command)GetValue(LeftButtonCommandProperty);
            }
            set
            {
                SetValue(LeftButtonCommandProperty, value);
            }
        }

        /// <summary>
        /// CanExecute is checked once, with a null parameter, when the command is assigned. A null
        /// command only clears the tap recognizer and leaves visibility as it was.
        /// </summary>
        private static void LeftButtonCommandChanged(BindableObject header, object oldValue, object newValue)
        {
            var self = (TopNavigationHeader)header;
            var newCommand = (Command)newValue;
            self.LeftButtonTapGestureRecognizer.Command = newCommand;
            // make invisible if command cannot be executed
            if(null != newCommand && !newCommand.CanExecute(null))
            {
                self.LeftButton.IsVisible = false;
            }
        }

        public static readonly BindableProperty CenterLabelTextProperty = 
                BindableProperty.Create(nameof(CenterLabelText), typeof(string), typeof(TopNavigationHeader), "", BindingMode.OneWay, null, CenterLabelTextChanged);

        public string CenterLabelText
        {
            get
            {
                return GetValue(CenterLabelTextProperty).ToString();
            }
            set
            {
                SetValue(CenterLabelTextProperty, value);
            }
        }

        /// <summary>
        /// Hiding the title leaves the middle column empty, while the columns keep their 2:1:2
        /// share of the width.
        /// </summary>
        private static void CenterLabelTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (TopNavigationHeader)bindable;
            self.CenterLabel.Text = (string)newValue;
            SetVisibleIfNotEmpty(self.CenterLabel, (string)newValue);
        }

        public static readonly BindableProperty RightButtonTextProperty =
        BindableProperty.Create("RightButtonText", typeof(string), typeof(TopNavigationHeader), "", BindingMode.OneWay, null, RightButtonTextChanged);

        public string RightButtonText
        {
            get
            {
                return GetValue(RightButtonTextProperty).ToString();
            }
            set
            {
                SetValue(RightButtonTextProperty, value);
            }
        }

        /// <summary>
        /// Follows the same flow as the left text, but it does not read RightButtonAsImage, so it
        /// can show the label while the image is also shown.
        /// </summary>
        private static void RightButtonTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (TopNavigationHeader)bindable;
            var text = (string)newValue;
            self.RightButton.Text = text;
            SetVisibleIfNotEmpty(self.RightButton, text);
        }

        public static readonly BindableProperty RightButtonCommandProperty =
        BindableProperty.Create(nameof(RightButtonCommand), typeof(Command), typeof(TopNavigationHeader), null, BindingMode.OneWay, null, RightButtonCommandChanged);

        public Command RightButtonCommand
        {
            get
            {
                return (Command)GetValue(RightButtonCommandProperty);
            }
            set
            {
                SetValue(RightButtonCommandProperty, value);
            }
        }

        private static void RightButtonCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (TopNavigationHeader)bindable;
            var newCommand = (Command)newValue;
            // The label and the image share one command, so a tap on either form of the right
            // button runs the same action.
            self.RightButtonTapGestureRecognizer.Command = newCommand;
            self.RightButtonImageTapGestureRecognizer.Command = newCommand;
            // make invisible if command cannot be executed
            if (null != newCommand && !newCommand.CanExecute(null))
            {
                self.RightButton.IsVisible = false;
                self.RightButtonImage.IsVisible = false;
            }
        }

        public static readonly BindableProperty RightButtonAsImageProperty =
        BindableProperty.Create(nameof(RightButtonAsImage), typeof(bool), typeof(TopNavigationHeader), null, BindingMode.OneWay, null, RightButtonAsImageChanged);

        public bool RightButtonAsImage
        {
            get
            {
                return (bool)GetValue(RightButtonAsImageProperty);
            }
            set
            {
                SetValue(RightButtonAsImageProperty, value);
            }
        }

        /// <summary>
        /// The label and the image share one grid column, and this leaves exactly one of them
        /// visible. True shows the image and hides the label whatever RightButtonText holds. False
        /// does the opposite, even when the text is empty.
        /// </summary>
        private static void RightButtonAsImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (TopNavigationHeader)bindable;
            self.RightButtonImage.IsVisible = (bool)newValue;
            self.RightButton.IsVisible = !(bool)newValue;
        }
    }
}
