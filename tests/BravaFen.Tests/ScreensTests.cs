using System.Windows.Forms;
using BravaFen.UI;
using Xunit;

namespace BravaFen.Tests
{
    /// <summary>
    /// The link buttons hand their link to Process.Start, which this Mono cannot open (no test
    /// opens a browser either), so the screens are checked for the links they carry.
    /// </summary>
    public class ScreensTests
    {
        [Fact]
        public void TheEndScreenShowsTheGameAndItsWebSiteButton()
        {
            Ui.Run(() =>
            {
                GSEndGameForm form = new GSEndGameForm();
                form.Show();
                Assert.Equal(GSMainForm.DEFAULT_GAME_NAME, form.Text);
                Assert.True(Ui.Get<Button>(form, "buttonWebSite").Visible);
            });
        }

        [Theory]
        [InlineData(GSDonateForm.eScreenClient.Demo_BuyTheGame, "http://steamcommunity.com/sharedfiles/filedetails/?id=92852223", "http://www.gog.com/en/gamecard/giana_sisters_twisted_dreams/")]
        [InlineData(GSDonateForm.eScreenClient.GG, "http://www.gamersgate.com/DD-GSTD/giana-sisters-twisted-dreams", null)]
        public void EachDonateScreenCarriesTheLinksOfItsClient(GSDonateForm.eScreenClient _client, string _link, string _secondLink)
        {
            Ui.Run(() =>
            {
                GSDonateForm form = new GSDonateForm { ScreenClient = _client };
                form.Show();
                GSDonateScreenInfo screen = Ui.Get<GSDonateScreenInfo>(form, "m_selectedScreen");
                Assert.Equal(_link, screen.WebSiteLink);
                Assert.Equal(_secondLink != null, screen.HasButton2);
                Assert.Equal(_secondLink, screen.WebSiteLink2);
            });
        }
    }
}
