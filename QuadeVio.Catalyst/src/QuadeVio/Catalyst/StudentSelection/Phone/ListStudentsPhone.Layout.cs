/*
 * Builds the whole student selection page in code, wiring its two student lists to their item
 * templates.
 */
using System;

using QuadeVio.Catalyst.Infrastructure.Converters;
using QuadeVio.Catalyst.XamarinEffects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.StudentSelection.Phone
{
    public partial class ListStudentsPhone : ContentPage
    {
        public ListStudentsPhone()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            DataTrigger CreateTrigger(Type targetType, string path, bool value, BindableProperty property, object setterValue)
            {
                var trigger = new DataTrigger(targetType)
                {
                    Binding = new Binding(path),
                    Value = value
                };
                trigger.Setters.Add(new Setter { Property = property, Value = setterValue });
                return trigger;
            }

            TapGestureRecognizer CreateTap(string commandPath)
            {
                var gesture = new TapGestureRecognizer();
                gesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
                return gesture;
            }

            root = this;

            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(new AppResourceDictionary());
            Resources = resources;

            // Navigation bar
            var lockButton = new StackLayout { Padding = new Thickness(10) };
            lockButton.GestureRecognizers.Add(CreateTap("LockCommand"));
            lockButton.Children.Add(new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                Source = "lock",
                VerticalOptions = LayoutOptions.CenterAndExpand
            });

            var pageTitle = new Label { Text = "Student Selection" };
            pageTitle.SetDynamicResource(VisualElement.StyleProperty, "PageTitle");

            var navigationBar = new StackLayout { Padding = new Thickness(10) };
            navigationBar.SetDynamicResource(VisualElement.StyleProperty, "NavigationBarStackLayout");
            navigationBar.Effects.Add(new SafeAreaPaddingEffect());
            navigationBar.Children.Add(lockButton);
            navigationBar.Children.Add(pageTitle);

            // Card header
            var studentsLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = "Students",
                VerticalOptions = LayoutOptions.Center
            };
            studentsLabel.SetDynamicResource(VisualElement.StyleProperty, "TitleLabel");
            studentsLabel.SetDynamicResource(Label.TextColorProperty, "Black");

            var manageStudentsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "Manage Students",
                TextDecorations = TextDecorations.Underline,
                VerticalOptions = LayoutOptions.Center
            };
            manageStudentsLabel.SetDynamicResource(VisualElement.StyleProperty, "UnderlineLabel");
            manageStudentsLabel.SetDynamicResource(Label.TextColorProperty, "Gray28");
            manageStudentsLabel.GestureRecognizers.Add(CreateTap("ManageStudentsClicked"));
            manageStudentsLabel.Effects.Add(new UnderlineEffect());

            var headerRow = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 10),
                Orientation = StackOrientation.Horizontal
            };
            headerRow.Children.Add(studentsLabel);
            headerRow.Children.Add(manageStudentsLabel);

            // Favorites section
            var favoritesArrow = new Image { Margin = new Thickness(0, 0, 5, 0) };
            favoritesArrow.Triggers.Add(CreateTrigger(typeof(Image), "IsFavoritesSectionVisible", true, Image.SourceProperty, ImageSource.FromFile("arrow_down")));
            favoritesArrow.Triggers.Add(CreateTrigger(typeof(Image), "IsFavoritesSectionVisible", false, Image.SourceProperty, ImageSource.FromFile("arrow_right")));

            var favoritesLabel = new Label { Text = "Favorites" };
            favoritesLabel.SetDynamicResource(VisualElement.StyleProperty, "TitleExpand");
            favoritesLabel.Triggers.Add(CreateTrigger(typeof(Label), "IsFavoritesSectionVisible", true, Label.FontAttributesProperty, FontAttributes.Bold));
            favoritesLabel.Triggers.Add(CreateTrigger(typeof(Label), "IsFavoritesSectionVisible", false, Label.FontAttributesProperty, FontAttributes.None));

            var favoritesStar = new Image
            {
                Margin = new Thickness(0, 0, 5, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "star_inactive"
            };

            var favoritesHeader = new StackLayout { Orientation = StackOrientation.Horizontal };
            favoritesHeader.GestureRecognizers.Add(CreateTap("ToggleFavoritesCommand"));
            favoritesHeader.Children.Add(favoritesArrow);
            favoritesHeader.Children.Add(favoritesLabel);
            favoritesHeader.Children.Add(favoritesStar);

            var favoritesSeparator = new BoxView();
            favoritesSeparator.SetDynamicResource(VisualElement.StyleProperty, "SeparatorBoxview");

            var favoritesSection = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 3
            };
            favoritesSection.Children.Add(favoritesHeader);
            favoritesSection.Children.Add(favoritesSeparator);

            var favoriteStudentsList = new StackLayout
            {
                Margin = new Thickness(20, 0, 0, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 3,
                VerticalOptions = LayoutOptions.Center
            };
            favoriteStudentsList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("FavoriteStudents", BindingMode.TwoWay));
            favoriteStudentsList.SetBinding(VisualElement.IsVisibleProperty, "IsFavoritesSectionVisible");
            BindableLayout.SetItemTemplate(favoriteStudentsList, new DataTemplate(new FavoriteStudentTemplate { root = this }.LoadDataTemplate));

            // All students section
            var allStudentsArrow = new Image { Margin = new Thickness(0, 0, 5, 0) };
            allStudentsArrow.Triggers.Add(CreateTrigger(typeof(Image), "IsAllStudentsVisible", true, Image.SourceProperty, ImageSource.FromFile("arrow_down")));
            allStudentsArrow.Triggers.Add(CreateTrigger(typeof(Image), "IsAllStudentsVisible", false, Image.SourceProperty, ImageSource.FromFile("arrow_right")));

            var allStudentsLabel = new Label { Text = "All Students" };
            allStudentsLabel.SetDynamicResource(VisualElement.StyleProperty, "TitleExpand");
            allStudentsLabel.Triggers.Add(CreateTrigger(typeof(Label), "IsAllStudentsVisible", true, Label.FontAttributesProperty, FontAttributes.Bold));
            allStudentsLabel.Triggers.Add(CreateTrigger(typeof(Label), "IsAllStudentsVisible", false, Label.FontAttributesProperty, FontAttributes.None));

            var allStudentsHeader = new StackLayout { Orientation = StackOrientation.Horizontal };
            allStudentsHeader.GestureRecognizers.Add(CreateTap("ToggleAllStudentsCommand"));
            allStudentsHeader.Children.Add(allStudentsArrow);
            allStudentsHeader.Children.Add(allStudentsLabel);

            var allStudentsSeparator = new BoxView();
            allStudentsSeparator.SetDynamicResource(VisualElement.StyleProperty, "SeparatorBoxview");

            var allStudentsSection = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                Orientation = StackOrientation.Vertical,
                Spacing = 3
            };
            allStudentsSection.Children.Add(allStudentsHeader);
            allStudentsSection.Children.Add(allStudentsSeparator);

            var allStudentsList = new StackLayout
            {
                Margin = new Thickness(20, 0, 0, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 3,
                VerticalOptions = LayoutOptions.Center
            };
            allStudentsList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("AllStudents", BindingMode.TwoWay));
            allStudentsList.SetBinding(VisualElement.IsVisibleProperty, "IsAllStudentsVisible");
            BindableLayout.SetItemTemplate(allStudentsList, new DataTemplate(new StudentTemplate { root = this }.LoadDataTemplate));

            var studentLists = new StackLayout { Spacing = 0 };
            studentLists.SetBinding(VisualElement.IsVisibleProperty, "IsListVisible");
            studentLists.Children.Add(favoritesSection);
            studentLists.Children.Add(favoriteStudentsList);
            studentLists.Children.Add(allStudentsSection);
            studentLists.Children.Add(allStudentsList);

            // Placeholder when no students are on the device
            var placeholderImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = "add_student_placeholder"
            };

            var placeholderLabel = new Label
            {
                Margin = new Thickness(50, 0, 50, 16),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "No student profiles on device. \n To get started, download a student profile."
            };
            placeholderLabel.SetDynamicResource(VisualElement.StyleProperty, "PlaceholderLabel");
            placeholderLabel.SetDynamicResource(Label.TextColorProperty, "GrayPlaceHolderColor");

            var addStudentsButton = new Button { Text = "Add Student Profiles" };
            addStudentsButton.SetBinding(Button.CommandProperty, "ManageStudentsClicked");
            addStudentsButton.SetDynamicResource(VisualElement.StyleProperty, "BackdoorButton");

            var emptyPlaceholder = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            emptyPlaceholder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsListVisible", converter: new InverseBoolConverter()));
            emptyPlaceholder.Children.Add(placeholderImage);
            emptyPlaceholder.Children.Add(placeholderLabel);
            emptyPlaceholder.Children.Add(addStudentsButton);

            // Card
            var cardContent = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            cardContent.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);
            cardContent.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");
            cardContent.Children.Add(headerRow);
            cardContent.Children.Add(studentLists);
            cardContent.Children.Add(emptyPlaceholder);

            var card = new Frame
            {
                Padding = new Thickness(1),
                HasShadow = false,
                Content = cardContent
            };
            card.SetDynamicResource(Frame.BorderColorProperty, "GrayBorderColor");
            card.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = card
            };

            var body = new StackLayout
            {
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            body.SetDynamicResource(VisualElement.BackgroundColorProperty, "GrayPageBackground");
            body.Children.Add(scrollView);

            var pageLayout = new StackLayout { Spacing = 0 };
            pageLayout.Children.Add(navigationBar);
            pageLayout.Children.Add(body);

            Content = pageLayout;
        }
    }
}
