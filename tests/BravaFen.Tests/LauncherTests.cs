using System.IO;
using BravaFen.UI;
using Xunit;

namespace BravaFen.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void FirstStartWritesASupportedLanguage()
        {
            Ui.Run(() =>
            {
                GSLauncherForm launcher = new GSLauncherForm();
                launcher.Show();
                Ui.Pump(100);
                Assert.Equal(new[] { "locale=en_US" }, File.ReadAllLines(Path.Combine(Ui.UserFolder, "locale.ini")));
            });
        }
    }
}
