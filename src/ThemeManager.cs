/*
 * Switches the app's look by replacing the application's merged resource dictionaries with one
 * theme dictionary, then asks a platform service to recolor the status bar to match.
 */
using System.Collections.Generic;
using WelnoLin.DependencyServices;
using WelnoLin.Styles;
using Xamarin.Forms;
namespace WelnoLin
{
    public class ThemeManager
    {
        public enum Themes { Dark, White};
        public static void ChangeTheme(Themes theme)
        {
              ICollection<ResourceDictionary> mergedDictionaries = Application.Current.Resources.MergedDictionaries;
              if (mergedDictionaries != null)
              {
                  // Clearing first leaves only the new theme's dictionary, so keys from the
                  // previous theme cannot linger.
                  mergedDictionaries.Clear();

                  switch (theme)
                  {
                      case Themes.Dark:
                          mergedDictionaries.Add(new DarkTheme());
                          break;
                      case Themes.White:
                          mergedDictionaries.Add(new WhiteTheme());
                          break;
                      // A value outside the two enum members, such as a cast integer, falls back
                      // to the white theme.
                      default:
                          mergedDictionaries.Add(new WhiteTheme());
                          break;
                  }
            // If no implementation is registered, both guarded calls skip and the status bar stays
            // unchanged.
            var environment = DependencyService.Get<IEnvironment>();
            if (theme == Themes.Dark)
            {
                if(environment != null)
                    environment.SetStatusBarColor(Color.FromHex("222831"),false);
            }
            else
            {
                if (environment != null)
                    environment.SetStatusBarColor(Color.FromHex("f4f4f6"),true);
            }
              }

        }

        public static void LoadTheme()
        {

        }
    }
}
