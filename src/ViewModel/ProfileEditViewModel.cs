/*
 * Edits the user's first name, last name and birthday. The values are loaded from Settings,
 * checked on save, and sent with the stored email through APIServices.UpdateProfile. An empty name
 * turns its border color red, and a successful update pops the page from navigation.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using WelnoLin.Helpers;
using WelnoLin.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelnoLin.ViewModel
{
    public partial class ProfileEditViewModel : BaseVm
    {
        private string _FirstName;
        public string FirstName
        {
            get => _FirstName;
            set
            {
                _FirstName = value;
                OnPropertyChanged("FirstName");
            }
        }
        private string _LastName;
        public string LastName
        {
            get => _LastName;
            set
            {
                _LastName = value;
                OnPropertyChanged("LastName");
            }
        }
        private DateTime _BirthDay;
        /// <summary>
        /// BC and BC2 are the border colors of the first-name and last-name fields, gray when
        /// filled and red when empty.
        /// </summary>
        private Color _BC, _BC2, _BC3;
        public DateTime BirthDay
        {
            get => _BirthDay;
            set
            {
                _BirthDay = value;
                OnPropertyChanged("BirthDay");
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
        public ProfileEditViewModel()
        {
            BC = BC2 = BC3 = Color.Gray;
            SaveCommand = new Command(Save);

            // A stored birthday before 1950 is treated as unset and replaced with today, and this
            // is written back to Settings, not only to the form.
            if (Settings.BarthDay.Year < 1950)
                Settings.BarthDay = DateTime.Now;
            BirthDay = Settings.BarthDay;

            FirstName = Settings.FirstName;
            LastName = Settings.LastName;
        }

        /// <summary>
        /// Sets both colors before returning, so every empty field is marked at once rather than
        /// only the first.
        /// </summary>
        private bool CheckInput()
        {
            BC = string.IsNullOrWhiteSpace(FirstName) ? Color.Red : Color.Gray;
            BC2 = string.IsNullOrWhiteSpace(LastName) ? Color.Red : Color.Gray;

            if ((string.IsNullOrWhiteSpace(FirstName) || string.IsNullOrWhiteSpace(LastName)))
                return false;
            return true;
        }


        /// <summary>
        /// Async void so it fits Command's Action parameter. Invalid input returns before IsBusy is
        /// set, and IsBusy is cleared after a failed update as well as after a successful one.
        /// </summary>
        private async void Save()
        {
            if (!CheckInput())
                return;

            IsBusy = true;
            await Task.Delay(500);
            if (await APIServices.UpdateProfile(FirstName, LastName, Settings.Email,BirthDay))
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            IsBusy = false;
        }

        public ICommand SaveCommand { get; }
    }
}
