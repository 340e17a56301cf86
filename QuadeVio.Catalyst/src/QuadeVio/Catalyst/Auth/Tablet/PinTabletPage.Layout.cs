/*
 * Builds the tablet PIN sign-in page in code, binding its user list, keypad and offline banner to
 * view-model properties and commands.
 */
using QuadeVio.Catalyst.Auth;
using QuadeVio.Catalyst.CustomControls;
using QuadeVio.Catalyst.Infrastructure.Behaviors;
using QuadeVio.Catalyst.XamarinEffects;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.Auth.Tablet
{
    public partial class PinTabletPage : ContentPage
    {
        /// <summary>
        /// Keypad buttons get corner radius 120 on Android, 30 on iOS and 0 elsewhere.
        /// </summary>
        private void InitializeComponent()
        {
            var lightGrayBackground = Color.FromRgb(242, 242, 242);
            var keypadBorderColor = Color.FromRgb(204, 204, 204);
            var digitTextColor = Color.FromRgb(102, 102, 102);
            var darkTextColor = Color.FromRgb(71, 71, 71);
            int keypadCornerRadius = Device.RuntimePlatform == Device.Android ? 120
                : Device.RuntimePlatform == Device.iOS ? 30
                : 0;

            Xamarin.Forms.Internals.INameScope nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);

            void RegisterName(string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            var resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(new AppResourceDictionary());
            Resources = resources;

            var root = new AbsoluteLayout();

            var mainGrid = new Grid
            {
                BackgroundColor = lightGrayBackground,
                ColumnSpacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(1, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            // Header, left: logo
            var logoArea = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(logoArea, 0);
            Grid.SetColumn(logoArea, 0);
            logoArea.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");

            var logo = new Image
            {
                Margin = new Thickness(30, 0, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Source = "CatalystTabletLogo.png",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            logo.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");
            logoArea.Children.Add(logo);
            mainGrid.Children.Add(logoArea);

            // Header, right: build number and unsynced items
            var statusArea = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(statusArea, 0);
            Grid.SetColumn(statusArea, 1);
            statusArea.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");

            var statusLabels = new StackLayout
            {
                Margin = new Thickness(0, 0, 30, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var buildNumberLabel = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
            buildNumberLabel.SetBinding(Label.TextProperty, "BuildNumber");
            statusLabels.Children.Add(buildNumberLabel);

            var unsyncedItemsLabel = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
            unsyncedItemsLabel.SetBinding(Label.TextProperty, "UnsyncedItems");
            statusLabels.Children.Add(unsyncedItemsLabel);

            statusArea.Children.Add(statusLabels);
            mainGrid.Children.Add(statusArea);

            // Body, left: user selection
            var userColumn = new StackLayout
            {
                BackgroundColor = lightGrayBackground,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(userColumn, 1);
            Grid.SetColumn(userColumn, 0);

            var userSelectionStack = new StackLayout
            {
                Margin = new Thickness(30, 30, 0, 30),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            userSelectionStack.SetBinding(ElevationEffect.ElevationProperty, "LeftSideElevation");
            userSelectionStack.SetValue(RoundCornersEffect.CornerRadiusProperty, 2);
            userSelectionStack.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");

            var selectAreaTap = new TapGestureRecognizer();
            selectAreaTap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectLeftUserSelectionAreaCommand");
            userSelectionStack.GestureRecognizers.Add(selectAreaTap);

            var userListArea = new StackLayout { Orientation = StackOrientation.Vertical };

            var userListHeader = new StackLayout { Orientation = StackOrientation.Horizontal };

            var selectUserLabel = new Label
            {
                Padding = new Thickness(16, 16, 0, 16),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Opacity = 1,
                Text = "Select a User"
            };
            selectUserLabel.SetBinding(Label.TextColorProperty, "SelectUserColor");
            userListHeader.Children.Add(selectUserLabel);

            var manageUsersLabel = new Label
            {
                Padding = new Thickness(0, 16, 16, 16),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Opacity = 1,
                TextColor = darkTextColor,
                TextDecorations = TextDecorations.Underline
            };
            manageUsersLabel.SetBinding(Label.TextProperty, "UserManagementState");
            var manageUsersTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            manageUsersTap.SetBinding(TapGestureRecognizer.CommandProperty, "ManageUsersCommand");
            manageUsersLabel.GestureRecognizers.Add(manageUsersTap);
            manageUsersLabel.Effects.Add(new UnderlineEffect());
            userListHeader.Children.Add(manageUsersLabel);

            userListArea.Children.Add(userListHeader);

            var usersList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            usersList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Users");
            usersList.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedUser", BindingMode.TwoWay));

            var itemTappedBehavior = new EventToCommandBehavior();
            itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "ListViewItemSelectedCommand");
            itemTappedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            usersList.Behaviors.Add(itemTappedBehavior);

            var userTemplateLoader = new UserTemplateLoader();
            var userTemplate = new DataTemplate(userTemplateLoader.LoadDataTemplate);
            userTemplateLoader.parentValues = new object[]
            {
                userTemplate, usersList, userListArea, userSelectionStack, userColumn, mainGrid, root, this
            };
            userTemplateLoader.root = this;
            usersList.ItemTemplate = userTemplate;

            userListArea.Children.Add(usersList);
            userSelectionStack.Children.Add(userListArea);

            var addUserArea = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(16, 5, 16, 5)
            };
            addUserArea.SetBinding(VisualElement.IsVisibleProperty, "AddUserVisible");

            var addUserButton = new Button
            {
                BackgroundColor = Color.FromRgb(0, 98, 98),
                CornerRadius = 4,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Add User",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            addUserButton.SetBinding(Button.CommandProperty, "AddUserCommand");
            addUserArea.Children.Add(addUserButton);

            var syncIndicator = new ActivityIndicator
            {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 20,
                Color = Color.Black
            };
            syncIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsSyncing");
            syncIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsSyncing");
            addUserArea.Children.Add(syncIndicator);

            userSelectionStack.Children.Add(addUserArea);
            userColumn.Children.Add(userSelectionStack);
            mainGrid.Children.Add(userColumn);

            // Body, right: PIN entry
            var pinColumn = new StackLayout
            {
                Margin = new Thickness(1),
                BackgroundColor = lightGrayBackground,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(pinColumn, 1);
            Grid.SetColumn(pinColumn, 1);
            pinColumn.SetBinding(VisualElement.OpacityProperty, "Opacity");

            var pinFrame = new MultiCornerFrame
            {
                Margin = new Thickness(10),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 420
            };
            pinFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");
            pinFrame.SetValue(MultiCornerFrame.CornerRadiusProperty, new CornerRadius(100));
            pinFrame.SetBinding(MultiCornerFrame.ElevationProperty, "RightSideElevation");

            var pinArea = new StackLayout
            {
                Padding = new Thickness(50, 10, 50, 10),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var pinImages = new StackLayout
            {
                Padding = new Thickness(0),
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Spacing = 15,
                VerticalOptions = LayoutOptions.Center
            };
            pinImages.SetBinding(BindableLayout.ItemsSourceProperty, "PinImages");

            var pinImageTemplateLoader = new PinImageTemplateLoader();
            var pinImageTemplate = new DataTemplate(pinImageTemplateLoader.LoadDataTemplate);
            pinImageTemplateLoader.parentValues = new object[]
            {
                pinImageTemplate, pinImages, pinArea, pinFrame, pinColumn, mainGrid, root, this
            };
            pinImageTemplateLoader.root = this;
            BindableLayout.SetItemTemplate(pinImages, pinImageTemplate);
            pinArea.Children.Add(pinImages);

            var errorLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 8),
                FontSize = 10,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.FromRgb(187, 55, 52)
            };
            errorLabel.SetBinding(Label.TextProperty, "ErrorMessage");
            pinArea.Children.Add(errorLabel);

            var keypad = new Grid
            {
                ColumnSpacing = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 30,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            for (int i = 0; i < 4; i++)
            {
                keypad.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            for (int i = 0; i < 3; i++)
            {
                keypad.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }

            Button CreateKeypadButton(int row, int column)
            {
                var button = new Button
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 60,
                    WidthRequest = 60,
                    CornerRadius = keypadCornerRadius
                };
                Grid.SetRow(button, row);
                Grid.SetColumn(button, column);
                button.SetBinding(VisualElement.IsEnabledProperty, "ButtonEnabled");
                return button;
            }

            Button CreateDigitButton(string digit, int row, int column)
            {
                var button = CreateKeypadButton(row, column);
                button.BorderColor = keypadBorderColor;
                button.BorderWidth = 2;
                button.SetBinding(Button.CommandProperty, "DigitCommand");
                button.CommandParameter = digit;
                button.FontAttributes = FontAttributes.Bold;
                button.FontSize = 24;
                button.Text = digit;
                button.TextColor = digitTextColor;
                keypad.Children.Add(button);
                return button;
            }

            btn1 = CreateDigitButton("1", 0, 0);
            btn2 = CreateDigitButton("2", 0, 1);
            btn3 = CreateDigitButton("3", 0, 2);
            btn4 = CreateDigitButton("4", 1, 0);
            btn5 = CreateDigitButton("5", 1, 1);
            btn6 = CreateDigitButton("6", 1, 2);
            btn7 = CreateDigitButton("7", 2, 0);
            btn8 = CreateDigitButton("8", 2, 1);
            btn9 = CreateDigitButton("9", 2, 2);

            clear = CreateKeypadButton(3, 0);
            clear.SetBinding(Button.CommandProperty, "ClearCommand");
            clear.FontSize = 12;
            clear.Text = "Clear";
            clear.TextColor = darkTextColor;
            keypad.Children.Add(clear);

            btn0 = CreateDigitButton("0", 3, 1);

            unlock = CreateKeypadButton(3, 2);
            unlock.SetBinding(Button.CommandProperty, "UnlockCommand");
            unlock.FontAttributes = FontAttributes.Bold;
            unlock.ImageSource = "unlock.png";
            keypad.Children.Add(unlock);

            pinArea.Children.Add(keypad);
            pinFrame.Content = pinArea;
            pinColumn.Children.Add(pinFrame);
            mainGrid.Children.Add(pinColumn);

            root.Children.Add(mainGrid);

            // Offline notice
            var offlineLabel = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "No internet connection. Catalyst will continue to work offline.",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(offlineLabel, new Rectangle(0, 0, 1, 100));
            AbsoluteLayout.SetLayoutFlags(offlineLabel, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            offlineLabel.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightGray");
            offlineLabel.SetBinding(VisualElement.IsVisibleProperty, "OfflineConnected");
            root.Children.Add(offlineLabel);

            userSelectionArea = userSelectionStack;
            RegisterName("userSelectionArea", userSelectionArea);
            RegisterName("btn1", btn1);
            RegisterName("btn2", btn2);
            RegisterName("btn3", btn3);
            RegisterName("btn4", btn4);
            RegisterName("btn5", btn5);
            RegisterName("btn6", btn6);
            RegisterName("btn7", btn7);
            RegisterName("btn8", btn8);
            RegisterName("btn9", btn9);
            RegisterName("clear", clear);
            RegisterName("btn0", btn0);
            RegisterName("unlock", unlock);

            Content = root;
        }
    }
}
