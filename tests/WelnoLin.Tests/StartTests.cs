using Xunit;

namespace WelnoLin.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheLanguagePage()
        {
            using (var shop = Shop.Open())
            {
                var screen = shop.Show();
                Assert.Contains("[page] SelectLangPage", screen);
                Assert.Contains("LangPicker", screen);
            }
        }

        [Fact]
        public void SignedInStartShowsTheTabs()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                var screen = shop.Show();
                Assert.Contains("[tabs]", screen);
                Assert.Contains("HomePage", screen);
            }
        }
    }
}
