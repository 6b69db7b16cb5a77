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
    }
}
