/*
 * A user's address, with coordinates kept as strings and a deleted flag. It also has a notifying
 * Primary flag that drives a numeric display value.
 */
using System;
using Xamarin.Forms;

namespace Target.Models
{
    public class UserAddress : WelnoLin.ViewModel.BaseVm
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string UserID { get; set; }
        public string Area { get; set; }
        public string Street { get; set; }
        public string BuildingName { get; set; }
        public string Floor { get; set; }
        public string Details { get; set; }
        public string longitude { get; set; }
        public string latitudes { get; set; }
        public bool Deleted { get; set; }
        bool _Primary;
        /// <summary>
        /// The setter also notifies BC, which is computed from Primary: 1 when primary and 0
        /// otherwise.
        /// </summary>
        public bool Primary
        {
            get => _Primary;
            set
            {
                _Primary = value;
                OnPropertyChanged("Primary");
                OnPropertyChanged("BC");
            }
        }
        //UI
        public float BC { get => Primary ? 1 : 0; }
        /// <summary>
        /// A plain settable value that raises no notice; nothing here computes it from the
        /// coordinates.
        /// </summary>
        public double Distance { get; set; }

    }
}
