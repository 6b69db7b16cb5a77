/*
 * View model for a language picker that offers Arabic and English and applies the chosen one to
 * the app. When ISLoad is true, setting SelectedLang stores the language ID in settings, sets both
 * the thread UI culture and AppResources.Culture, and then replaces the app's main page with a new
 * SelectLangPage built from that ID. The constructor's default selection goes through the same
 * setter.
 */
namespace WelnoLin
{
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Threading;
    using WelnoLin.Languages;
    using WelnoLin.ViewModel;
    using Xamarin.Forms;

    /// <summary>
    /// ID must be "ar" or "en" for the SelectedLang setter to change culture.
    /// </summary>
    public class Lang
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }

    public class SelectLangPageViewModel : BaseVm
    {
        private ObservableCollection<Lang> _Langs;

        private bool _PrivacyPolicyIsChecked;

        private Lang _SelectedLang;

        public SelectLangPageViewModel()
        {
            this.PrivacyPolicyIsChecked = true;

            this.Langs = new ObservableCollection<Lang>();
            this.Langs.Add(new Lang { ID = "ar", Name = "العربية" });
            this.Langs.Add(new Lang { ID = "en", Name = "English" });
            // Arabic becomes the default through the setter, so the culture switch and page swap
            // run here only if ISLoad is already true.
            this.SelectedLang = this.Langs[0];
        }

        public ObservableCollection<Lang> Langs
        {
            get
            {
                return _Langs;
            }
            set
            {
                _Langs = value;
                OnPropertyChanged("Langs");
            }
        }

        public bool PrivacyPolicyIsChecked
        {
            get
            {
                return _PrivacyPolicyIsChecked;
            }
            set
            {
                _PrivacyPolicyIsChecked = value;
                OnPropertyChanged("PrivacyPolicyIsChecked");
            }
        }

        public Lang SelectedLang
        {
            get
            {
                return _SelectedLang;
            }
            set
            {
                _SelectedLang = value;
                // While ISLoad is false, the value is stored and announced without touching
                // culture or the page.
                if (this.ISLoad)
                {
                    // IDs other than "en" or "ar" skip the culture change but still rebuild the
                    // page below.
                    switch (this.SelectedLang.ID)
                    {
                        case "en":
                            {
                                WelnoLin.Helpers.Settings.SelectLanguage = "en";
                                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                                AppResources.Culture = new CultureInfo("en");
                                break;
                            }

                        case "ar":
                            {
                                WelnoLin.Helpers.Settings.SelectLanguage = "ar";
                                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ar");
                                AppResources.Culture = new CultureInfo("ar");
                                break;
                            }
                    }

                    // This replaces the whole main page, and the new page receives the selected
                    // ID.
                    Application.Current.MainPage = new SelectLangPage(this.SelectedLang.ID);
                }

                OnPropertyChanged("SelectedLang");
            }
        }
    }
}
