/*
 * Backs a form for a new address made of six text fields plus a point picked on a map, which must
 * fall inside the given polygon. OpenMap pushes a modal map page, and when that page disappears
 * the chosen point is kept only if it lies inside Positions. Add checks every input, turning the
 * matching BC color red for each bad one. It then sends the address to APIServices.AddAddress, and
 * on a non-null reply stores the result in Address and pops the modal page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Target.Models;
using WelnoLin.Helpers;
using WelnoLin.Services;
using WelnoLin.Views.ModalPages;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace WelnoLin.ViewModel
{
    public class AddNewAddressViewModel : BaseVm
    {
        /// <summary>
        /// The area the picked point must fall inside. It is handed to the map page and checked
        /// again when that page closes.
        /// </summary>
        private List<Position> Positions;
        /// <summary>
        /// Kept so the Disappearing handler can read the point chosen on the page opened most
        /// recently.
        /// </summary>
        private SelectLocationFromMap MapPage;
        /// <summary>
        /// Null until a point inside the area is chosen. Add refuses to send while it is null.
        /// </summary>
        private Position? Location;
        private string _Name;
        private string _Area;
        private string _Street;
        private string _BuildingName;
        private string _Floor;
        private string _Details;
        /// <summary>
        /// Field border colors. BC to BC6 follow Name, Area, Street, BuildingName, Floor and
        /// Details, and BC7 follows the map location. Gray means valid and Red means missing.
        /// </summary>
        private Color _BC;
        private Color _BC2;
        private Color _BC3;
        private Color _BC4;
        private Color _BC5;
        private Color _BC6;
        private Color _BC7;

        /// <summary>
        /// The saved address returned by the API, set just before the modal page closes. It stays
        /// null if saving never succeeded.
        /// </summary>
        public UserAddress Address { get; set; }

        public string Name
        {
            get => _Name;
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }
        public string Area
        {
            get => _Area;
            set
            {
                _Area = value;
                OnPropertyChanged("Area");
            }
        }
        public string Street
        {
            get => _Street;
            set
            {
                _Street = value;
                OnPropertyChanged("Street");
            }
        }
        public string BuildingName
        {
            get => _BuildingName;
            set
            {
                _BuildingName = value;
                OnPropertyChanged("BuildingName");
            }
        }
        public string Floor
        {
            get => _Floor;
            set
            {
                _Floor = value;
                OnPropertyChanged("Floor");
            }
        }
        public string Details
        {
            get => _Details;
            set
            {
                _Details = value;
                OnPropertyChanged("Details");
            }
        }
        public Color BC
        {
            get => _BC;
            set
            {
                _BC = value;
                OnPropertyChanged("BC");
            }
        }
        public Color BC2
        {
            get => _BC2;
            set
            {
                _BC2 = value;
                OnPropertyChanged("BC2");
            }
        }
        public Color BC3
        {
            get => _BC3;
            set
            {
                _BC3 = value;
                OnPropertyChanged("BC3");
            }
        }
        public Color BC4
        {
            get => _BC4;
            set
            {
                _BC4 = value;
                OnPropertyChanged("BC4");
            }
        }
        public Color BC5
        {
            get => _BC5;
            set
            {
                _BC5 = value;
                OnPropertyChanged("BC5");
            }
        }
        public Color BC6
        {
            get => _BC6;
            set
            {
                _BC6 = value;
                OnPropertyChanged("BC6");
            }
        }
        public Color BC7
        {
            get => _BC7;
            set
            {
                _BC7 = value;
                OnPropertyChanged("BC7");
            }
        }

        public ICommand OpenMapCommand { get; }
        public ICommand AddCommand { get; }

        /// <summary>
        /// Fields start empty and every border starts gray, so nothing shows red before the first
        /// check.
        /// </summary>
        public AddNewAddressViewModel(List<Position> positions)
        {
            Positions = positions;
            Name = Area = Street = BuildingName = Floor = Details = "";
            BC = BC2 = BC3 = BC4 = BC5 = BC6 = BC7 = Color.Gray;
            OpenMapCommand = new Command(OpenMap);
            AddCommand = new Command(Add);
        }

        /// <summary>
        /// Each call creates a fresh map page and listens for it leaving the screen.
        /// </summary>
        private async void OpenMap()
        {
            MapPage = new SelectLocationFromMap(Positions);
            MapPage.Disappearing += MapPage_Disappearing;
            await Application.Current.MainPage.Navigation.PushModalAsync(MapPage);
        }

        /// <summary>
        /// Runs however the map page closes. If no point was chosen, or the point lies outside
        /// Positions, Location is cleared and BC7 turns red, which also drops any earlier valid
        /// point.
        /// </summary>
        private void MapPage_Disappearing(object sender, EventArgs e)
        {
            var selected = MapPage.SelectedLocation;
            Location = selected != null && MapPage.IsPointInPolygon(selected.Value, Positions) ? selected : null;
            BC7 = Location == null ? Color.Red : Color.Gray;
        }

        private Color Mark(string text)
        {
            return string.IsNullOrWhiteSpace(text) ? Color.Red : Color.Gray;
        }

        /// <summary>
        /// All seven colors are set before the result is computed, so every bad field turns red at
        /// once rather than only the first.
        /// </summary>
        private bool CheckInput()
        {
            BC = Mark(Name);
            BC2 = Mark(Area);
            BC3 = Mark(Street);
            BC4 = Mark(BuildingName);
            BC5 = Mark(Floor);
            BC6 = Mark(Details);
            BC7 = Location == null ? Color.Red : Color.Gray;
            return !(string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(Area) || string.IsNullOrWhiteSpace(Street)
                || string.IsNullOrWhiteSpace(BuildingName) || string.IsNullOrWhiteSpace(Floor) || string.IsNullOrWhiteSpace(Details) || Location == null);
        }

        /// <summary>
        /// Invalid input stops here, and the red borders are the only feedback.
        /// </summary>
        private async void Add()
        {
            if (!CheckInput())
            {
                return;
            }
            IsBusy = true;
            // Coordinates use the invariant culture, so the decimal mark is always a dot, e.g.
            // 33.5 and never 33,5 on a comma locale.
            var result = await APIServices.AddAddress(new UserAddress
            {
                Name = Name,
                Area = Area,
                Street = Street,
                BuildingName = BuildingName,
                Floor = Floor,
                Details = Details,
                latitudes = Location.Value.Latitude.ToString(CultureInfo.InvariantCulture),
                longitude = Location.Value.Longitude.ToString(CultureInfo.InvariantCulture)
            });
            // Closes the shared loading popup once the call returns.
            PopupsHelper.Loading.Dismiss(null);
            IsBusy = false;
            // A null reply leaves the page open with the typed values intact for another try.
            if (result != null)
            {
                Address = result;
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }
    }
}
