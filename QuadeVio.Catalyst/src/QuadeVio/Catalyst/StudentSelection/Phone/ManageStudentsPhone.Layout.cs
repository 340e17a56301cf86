/*
 * Builds the Manage Students page tree in code: a close bar, the on-device and available lists,
 * and a search bar.
 */
using QuadeVio.Catalyst.CustomControls;
using QuadeVio.Catalyst.Infrastructure.Behaviors;
using QuadeVio.Catalyst.XamarinEffects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.StudentSelection.Phone
{
    public partial class ManageStudentsPhone : ContentPage
    {
        private void InitializeComponent()
        {
            root = this;

            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(new AppResourceDictionary());
            Resources = resources;

            var pageLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0d,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Navigation bar
            var navigationBar = new StackLayout();
            navigationBar.SetDynamicResource(StyleProperty, "NavigationBarModalStackLayout");
            navigationBar.Effects.Add(new SafeAreaPaddingEffect());

            var titleLabel = new Label { Text = "Manage Students" };
            titleLabel.SetDynamicResource(StyleProperty, "PageTitleModal");
            navigationBar.Children.Add(titleLabel);

            var closeLayout = new StackLayout();
            closeLayout.SetDynamicResource(StyleProperty, "XCloseStackLayout");
            var closeTap = new TapGestureRecognizer();
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ExitManageStudent"));
            closeLayout.GestureRecognizers.Add(closeTap);
            var closeImage = new Image();
            closeImage.SetDynamicResource(StyleProperty, "XCloseImage");
            closeLayout.Children.Add(closeImage);
            navigationBar.Children.Add(closeLayout);
            pageLayout.Children.Add(navigationBar);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            scrollView.SetDynamicResource(BackgroundColorProperty, "White");

            var contentLayout = new StackLayout
            {
                Padding = new Thickness(10d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentLayout.SetDynamicResource(BackgroundColorProperty, "White");

            // Students on device
            var onDeviceHeader = new StackLayout
            {
                Margin = new Thickness(0d, 10d, 0d, 3d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start
            };

            var onDeviceArrow = new Image
            {
                Margin = new Thickness(0d, 5d, 0d, 0d),
                HorizontalOptions = LayoutOptions.Start,
                Source = "arrow_down",
                VerticalOptions = LayoutOptions.Start
            };
            onDeviceArrow.SetBinding(RotationProperty, new Binding("LeftDropdownRotation"));
            var onDeviceTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            onDeviceTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("HandleLeftDropdown"));
            onDeviceArrow.GestureRecognizers.Add(onDeviceTap);
            onDeviceHeader.Children.Add(onDeviceArrow);

            var onDeviceLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "On Device",
                VerticalOptions = LayoutOptions.Start
            };
            onDeviceLabel.SetDynamicResource(StyleProperty, "TitleLabel");
            onDeviceLabel.SetDynamicResource(Label.TextColorProperty, "Black");
            onDeviceLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("LeftDropdownRotation"),
                Value = "270",
                Setters = { new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None } }
            });
            onDeviceLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("LeftDropdownRotation"),
                Value = "0",
                Setters = { new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold } }
            });
            onDeviceHeader.Children.Add(onDeviceLabel);
            contentLayout.Children.Add(onDeviceHeader);

            var onDeviceDivider = new BoxView
            {
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            onDeviceDivider.SetDynamicResource(BackgroundColorProperty, "Gray80");
            contentLayout.Children.Add(onDeviceDivider);

            var onDeviceContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            onDeviceContainer.SetBinding(IsVisibleProperty, new Binding("LeftListVisible"));

            var onDeviceList = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            onDeviceList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("StudentsOnDevice", BindingMode.TwoWay));
            onDeviceList.SetBinding(IsVisibleProperty, new Binding("LeftListVisible"));
            BindableLayout.SetItemTemplate(onDeviceList, new DataTemplate(new StudentOnDeviceTemplate { root = this }.LoadDataTemplate));
            onDeviceContainer.Children.Add(onDeviceList);
            contentLayout.Children.Add(onDeviceContainer);

            // Students available for download
            var availableSection = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };

            var availableHeader = new StackLayout
            {
                Margin = new Thickness(0d, 8d, 0d, 0d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var availableArrow = new Image
            {
                Margin = new Thickness(0d, 5d, 0d, 0d),
                HorizontalOptions = LayoutOptions.Start,
                Source = "arrow_down",
                VerticalOptions = LayoutOptions.Start
            };
            availableArrow.SetBinding(RotationProperty, new Binding("RightDropdownRotation"));
            var availableTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            availableTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("HandleRightDropdown"));
            availableArrow.GestureRecognizers.Add(availableTap);
            availableHeader.Children.Add(availableArrow);

            var availableLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                Text = "Available for Download",
                VerticalOptions = LayoutOptions.Start
            };
            availableLabel.SetDynamicResource(StyleProperty, "TitleLabel");
            availableLabel.SetDynamicResource(Label.TextColorProperty, "Black");
            availableLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("RightDropdownRotation"),
                Value = "270",
                Setters = { new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None } }
            });
            availableLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("RightDropdownRotation"),
                Value = "0",
                Setters = { new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold } }
            });
            availableHeader.Children.Add(availableLabel);
            availableSection.Children.Add(availableHeader);

            var availableDivider = new BoxView
            {
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            availableDivider.SetDynamicResource(BackgroundColorProperty, "Gray80");
            availableSection.Children.Add(availableDivider);
            contentLayout.Children.Add(availableSection);

            // Search bar
            var searchSection = new StackLayout
            {
                Margin = new Thickness(20d, 10d, 8d, 5d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            searchSection.SetBinding(IsVisibleProperty, new Binding("SearchBarVisible"));

            var searchRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var searchEntry = new BorderlessEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Search...",
                VerticalOptions = LayoutOptions.Start
            };
            var searchBehavior = new EventToCommandBehavior();
            searchBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("SearchEntryChangedCommand"));
            searchBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "TextChanged");
            searchEntry.Behaviors.Add(searchBehavior);
            searchRow.Children.Add(searchEntry);

            var searchIcon = new Image
            {
                Margin = new Thickness(0d, 0d, 15d, 0d),
                HorizontalOptions = LayoutOptions.End,
                Source = "searchicon",
                VerticalOptions = LayoutOptions.Center
            };
            searchRow.Children.Add(searchIcon);
            searchSection.Children.Add(searchRow);

            var searchDivider = new BoxView
            {
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            searchDivider.SetDynamicResource(BackgroundColorProperty, "Gray80");
            searchSection.Children.Add(searchDivider);
            contentLayout.Children.Add(searchSection);

            availableStudents = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                StyleId = "availableStudents",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            availableStudents.SetBinding(ListView.ItemsSourceProperty, new Binding("AvailableStudents", BindingMode.TwoWay));
            availableStudents.SetBinding(IsVisibleProperty, new Binding("RightListVisible"));
            availableStudents.ItemTemplate = new DataTemplate(new AvailableStudentTemplate { root = this }.LoadDataTemplate);
            contentLayout.Children.Add(availableStudents);

            scrollView.Content = contentLayout;
            pageLayout.Children.Add(scrollView);

            if (StyleId == null)
            {
                StyleId = "root";
            }
            Content = pageLayout;
        }
    }
}
