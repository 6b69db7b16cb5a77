/*
 * Loads the user's saved addresses for the address page, lets one be made primary or deleted, and
 * fetches map positions. Load fetches only until a fetch succeeds, while Retry repeats the same
 * steps every time. Both set MainState to Error, Empty or None from the outcome, then deserialize
 * the map into Positions, which drives showAdd. SetPrimary and Delete call the API first, change
 * the local list only on success, and dismiss the shared loading popup either way.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using WelnoLin.Services;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Target.Models;
using Xamarin.Forms.Maps;
using WelnoLin.Helpers;
using Xamarin.Essentials;
using WelnoLin.Models;

namespace WelnoLin.ViewModel
{
    class MyAddressPageViewModel : BaseVm
    {
        private ObservableCollection<UserAddress> _Addresses;
        public ObservableCollection<UserAddress> Addresses
        {
            get
            {
                return _Addresses;
            }
            set
            {
                _Addresses = value;
                OnPropertyChanged(nameof(Addresses));
            }
        }
        /// <summary>
        /// True once the map response deserialized to a non-null list; Positions does not notify,
        /// so Retry and Load raise this by hand.
        /// </summary>
        public bool showAdd
        {
            get
            {
                return Positions != null;
            }
        }
        public MyAddressPageViewModel()
        {
            RetryCommand = new Command(Retry);
        }
        public Command RetryCommand { get; set; }
        /// <summary>
        /// Unlike Load, it skips the ISLoad check and does not show the Loading layout; being async
        /// void, callers cannot await it.
        /// </summary>
        public async void Retry()
        {
            IsBusy = true;
            var Result = await APIServices.GetAddresses();
            if (Result != null)
            {
                Addresses = new ObservableCollection<UserAddress>(Result);
                ISLoad = true;
            }
            else
            {
                MainState = Xamarin.CommunityToolkit.UI.Views.LayoutState.Error;
            }
            IsBusy = false;
            // When the fetch fails but an earlier list exists, the Error state just set is
            // overwritten with Empty or None from that older list.
            if (Addresses != null)
            {
                if (Addresses.Count == 0)
                {
                    MainState = Xamarin.CommunityToolkit.UI.Views.LayoutState.Empty;
                }
                else
                {
                    MainState = Xamarin.CommunityToolkit.UI.Views.LayoutState.None;
                }
            }

            var map = await APIServices.GetMap();
            // The map response is read as a JSON list of positions; a "null" body leaves Positions
            // null and showAdd false.
            Positions = JsonConvert.DeserializeObject<List<Position>>(map);
            OnPropertyChanged(nameof(showAdd));

        }
        public async Task<bool> SetPrimary(UserAddress item)
        {
            var Result = await APIServices.SetAddressPrimary(item.ID);
            PopupsHelper.Loading.Dismiss(null);
            if (Result)
            {
                for (int i = 0; i < Addresses.Count; i++)
                {
                    // Marks exactly the address whose ID matches the chosen one as primary and
                    // clears the flag on all others.
                    Addresses[i].Primary = item.ID == Addresses[i].ID;
                }
            }
            return Result;
        }
        public async Task<bool> Delete(UserAddress item)
        {
            var Result = await APIServices.DeleteAddress(item.ID);
            PopupsHelper.Loading.Dismiss(null);
            if (Result)
            {
                // Removes by reference, so item must be an instance taken from Addresses.
                Addresses.Remove(item);
            }
            return Result;
        }

        public async Task<bool> Load()
        {
            // Once a fetch has succeeded, returns true at once without calling the API again.
            if (ISLoad)
            {
                return ISLoad;
            }
            IsBusy = true;
            MainState = Xamarin.CommunityToolkit.UI.Views.LayoutState.Loading;
            var Result = await APIServices.GetAddresses();
            if (Result != null)
            {
                Addresses = new ObservableCollection<UserAddress>(Result);
                ISLoad = true;
            }
            else
            {
                MainState = Xamarin.CommunityToolkit.UI.Views.LayoutState.Error;
            }
            IsBusy = false;
            if (Addresses != null)
            {
                if (Addresses.Count == 0)
                {
                    MainState = Xamarin.CommunityToolkit.UI.Views.LayoutState.Empty;
                }
                else
                {
                    MainState = Xamarin.CommunityToolkit.UI.Views.LayoutState.None;
                }
            }

            var map = await APIServices.GetMap();
            Positions = JsonConvert.DeserializeObject<List<Position>>(map);
            OnPropertyChanged(nameof(showAdd));
            // True only if this call or an earlier one fetched the address list successfully.
            return ISLoad;
        }

        public List<Position> Positions { get; set; }
    }
}
