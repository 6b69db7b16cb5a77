// Stands in for Xamarin.CommunityToolkit's Popup (UI.Views): a view shown over the page by ShowPopup/ShowPopupAsync
// and closed by Dismiss(result), which completes ShowPopupAsync's task. Nothing is drawn: the host prints OpenPopups.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Popup : ContentView
    {
        static readonly List<Popup> open = new List<Popup>();
        TaskCompletionSource<object> _result;

        /// <summary>The popups on screen, the top one last (the host prints them and taps inside them).</summary>
        public static IReadOnlyList<Popup> OpenPopups => open;

        public Size Size { get; set; }
        public bool IsLightDismissEnabled { get; set; }

        /// <summary>Puts the popup on screen (once, if shown again while open); the task gets Dismiss's result.</summary>
        internal Task<object> Open()
        {
            if (!open.Contains(this))
            {
                open.Add(this);
                _result = new TaskCompletionSource<object>();
            }
            return _result.Task;
        }

        public void Dismiss(object result = null)
        {
            if (open.Remove(this))
                _result.TrySetResult(result);
        }
    }
}
