/*
 * Builds in code the list cell for one available student. The cell holds an icon in a rounded gray
 * frame, the name with a status, an error line, a progress bar and an Add button, all nested in
 * two frames. Every shown value comes from bindings on the row's item (ImageUrl, Name, Status,
 * ShowStatus, ShowError, ErrorMessage, ShowProgress, Progress, StudentCaseId), except the Add
 * command, which is reached through the page. CreateImageUrlTrigger supplies the triggers that set
 * the name's weight from the item's ImageUrl.
 */
using System;

using QuadeVio.Catalyst.CustomControls;
using QuadeVio.Catalyst.Infrastructure.Converters;
using QuadeVio.Catalyst.XamarinEffects;

using Xamarin.Forms;

namespace QuadeVio.Catalyst.StudentSelection.Phone
{
    public partial class ManageStudentsPhone : ContentPage
    {
        /// <summary>
        /// Called through AvailableStudentTemplate.LoadDataTemplate for the availableStudents
        /// ListView. Each call builds a new view tree, so no controls are shared between rows.
        /// Because the ListView uses RecycleElement caching, a returned cell can be rebound to
        /// other items instead of being rebuilt.
        /// </summary>
        private NoHighlightCell CreateStudentCell()
        {
            var userStateIcon = new Image
            {
                StyleId = "userStateIcon",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The same ImageUrl binding drives the name label's triggers below, so those trigger
            // values must match the icon file names exactly.
            userStateIcon.SetBinding(Image.SourceProperty, "ImageUrl");

            // The frame is fixed at 40 by 40. CornerRadius is 80 on Android and 20 on iOS, which
            // is half the 40-unit side; every other platform gets 0.
            var iconFrame = new Frame
            {
                Padding = new Thickness(0),
                HasShadow = false,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40,
                CornerRadius = Device.RuntimePlatform == Device.Android
                                   ? 80f
                                   : Device.RuntimePlatform == Device.iOS ? 20f : 0f,
                Content = userStateIcon
            };
            iconFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray80");

            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            nameLabel.SetDynamicResource(Label.TextColorProperty, "Gray20");
            // A trigger applies only when ImageUrl equals its string exactly. user_icon_grey.png
            // gives a plain name, and syncing.png or redX.png gives a bold one. Any other ImageUrl
            // matches no trigger and leaves the label's default font attributes.
            nameLabel.Triggers.Add(CreateImageUrlTrigger("user_icon_grey.png", FontAttributes.None));
            nameLabel.Triggers.Add(CreateImageUrlTrigger("syncing.png", FontAttributes.Bold));
            nameLabel.Triggers.Add(CreateImageUrlTrigger("redX.png", FontAttributes.Bold));

            var statusLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // Status sits at the end of the row beside the name and shows only while ShowStatus is
            // true.
            statusLabel.SetBinding(IsVisibleProperty, "ShowStatus");
            statusLabel.SetBinding(Label.TextProperty, "Status");
            statusLabel.SetDynamicResource(Label.TextColorProperty, "Gray28");

            var nameRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            nameRow.Children.Add(nameLabel);
            nameRow.Children.Add(statusLabel);

            var errorLabel = new Label
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // The error line under the name row shows only while ShowError is true.
            errorLabel.SetBinding(IsVisibleProperty, "ShowError");
            errorLabel.SetBinding(Label.TextProperty, "ErrorMessage");
            errorLabel.SetDynamicResource(Label.TextColorProperty, "Gray28");

            var progressBar = new ProgressBar
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumWidthRequest = 300,
                VerticalOptions = LayoutOptions.Start
            };
            // The bar shows only while ShowProgress is true. The Add button below binds the same
            // flag through InverseBoolConverter.
            progressBar.SetBinding(IsVisibleProperty, "ShowProgress");
            progressBar.SetBinding(ProgressBar.ProgressProperty, "Progress");
            progressBar.SetDynamicResource(ProgressBar.ProgressColorProperty, "Blue03");

            var detailsStack = new StackLayout
            {
                Padding = new Thickness(0, 0, 5, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            detailsStack.Children.Add(nameRow);
            detailsStack.Children.Add(errorLabel);
            detailsStack.Children.Add(progressBar);

            var addButton = new Button
            {
                Margin = new Thickness(0, 0, 8, 0),
                CornerRadius = 8,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "Add",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 50
            };
            addButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "Green");
            // The cell's BindingContext is the student item, so the command cannot be read from
            // the item. Instead the source is the element FindByName returns for "root", and the
            // path BindingContext.AddStudentCommand reads the command from that element's view
            // model.
            addButton.SetBinding(
                Button.CommandProperty,
                new Binding("BindingContext.AddStudentCommand", source: this.FindByName<object>("root")));
            // The command receives the tapped row's StudentCaseId as its parameter.
            addButton.SetBinding(Button.CommandParameterProperty, "StudentCaseId");
            addButton.SetBinding(
                IsVisibleProperty,
                new Binding("ShowProgress", converter: new InverseBoolConverter()));

            var contentStack = new StackLayout
            {
                Padding = new Thickness(5, 5, 0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            contentStack.Children.Add(detailsStack);
            contentStack.Children.Add(addButton);

            var rowStack = new StackLayout
            {
                Padding = new Thickness(5, 5, 0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            // RoundCornersEffect radius values are 8 on this row and on the outer card, and 5 on
            // the inner frame.
            rowStack.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);
            rowStack.Children.Add(iconFrame);
            rowStack.Children.Add(contentStack);

            // The 1-unit margin leaves a gap between this white frame and the outer card, so the
            // card's Gray80 border stays visible around it.
            var innerFrame = new Frame
            {
                Margin = new Thickness(1),
                Padding = new Thickness(0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Content = rowStack
            };
            innerFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");
            innerFrame.SetValue(RoundCornersEffect.CornerRadiusProperty, 5);

            // The left margin of 20 and right margin of 8 match the search section's side margins
            // in the page layout. The top margin of 8 spaces the cards apart.
            var cardFrame = new Frame
            {
                Margin = new Thickness(20, 8, 8, 0),
                Padding = new Thickness(0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = innerFrame
            };
            cardFrame.SetDynamicResource(Frame.BorderColorProperty, "Gray80");
            cardFrame.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);

            return new NoHighlightCell { View = cardFrame };
        }

        /// <summary>
        /// Builds one Label trigger keyed on ImageUrl. For example, with imageUrl "syncing.png" and
        /// Bold, the label turns bold while the bound ImageUrl equals "syncing.png", and the setter
        /// is undone when the value changes to anything else.
        /// </summary>
        private static DataTrigger CreateImageUrlTrigger(string imageUrl, FontAttributes fontAttributes)
        {
            var trigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("ImageUrl"),
                Value = imageUrl
            };
            trigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = fontAttributes });
            return trigger;
        }
    }
}
