/*
 * Shows a location map inside a list cell once the cell is bound to a controls view model. Each
 * binding builds a new map view model and loads its data on the main thread. A hybrid map is added
 * to the MapContainer layout only if that load succeeds and the controls view model allows the
 * map.
 */
using QuadeVio.Catalyst.CustomControls;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Serilog;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationMapTemplate : NoHighlightCell
    {
        /// <summary>
        /// Recreated on every binding change, and it supplies the coordinates and size that
        /// DisplayMap reads.
        /// </summary>
        LocationMapViewModel mapViewModel;
        SoapNoteControlsViewModel viewModel;

        public LocationMapTemplate()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other binding context leaves viewModel null, so no map is built.
            viewModel = BindingContext as SoapNoteControlsViewModel;
            if (viewModel != null)
            {
                var boundViewModel = viewModel;
                var boundMapViewModel = new LocationMapViewModel(viewModel, viewModel.FormMode, viewModel.IsDraft);
                mapViewModel = boundMapViewModel;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The fields are checked again because a later binding change can replace
                    // them while LoadMap is awaited.
                    if (await boundMapViewModel.LoadMap() && mapViewModel == boundMapViewModel && viewModel == boundViewModel)
                    {
                        DisplayMap(boundViewModel);
                    }
                });
            }
        }

        /// <summary>
        /// Reads position and size from the mapViewModel field, so it relies on LoadMap having
        /// filled them first.
        /// </summary>
        private void DisplayMap(SoapNoteControlsViewModel controlsViewModel)
        {
            if (controlsViewModel.CanShowMap())
            {
                try
                {
                    var loadedMapViewModel = mapViewModel;
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // going to set position and range to 10 miles
                        var map = new Xamarin.Forms.Maps.Map(MapSpan.FromCenterAndRadius(
                                    new Position(loadedMapViewModel.latitude, loadedMapViewModel.longitude), Distance.FromMiles(10)))
                        {
                            IsShowingUser = true,
                            MapType = MapType.Hybrid,
                            WidthRequest = loadedMapViewModel.mapWidth,
                            HeightRequest = loadedMapViewModel.mapHeight,
                        };

                        // adding the map to a container
                        MapContainer.Children.Add(map);
                    });
                }
                catch (Exception e)
                {
                    Log.Error(e, "Error displaying map");
                }
            }
        }
    }
}
