using Xamarin.Forms;

namespace WelnoLin.DependencyServices
{
    // The platform's status bar (DependencyService).
    public interface IEnvironment
    {
        void SetStatusBarColor(Color color, bool darkStatusBarTint);
    }
}
