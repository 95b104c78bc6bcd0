using Xunit;

namespace MetroNote.Tests
{
    public class AppTests
    {
        [Fact]
        public void FirstLaunchListsTheWelcomeNoteWithItsTwoExampleTags()
        {
            using (var device = new Device())
            {
                string output = device.Run("ok", "back", "select MainListBox 0", "appbar m0");
                Assert.Contains("== LoginPage ==", output);
                Assert.Contains("[0] （アプリ情報をお読みください）", output);
                Assert.Contains("\nHorror ストーリー, 空っぽのライフボート\n", Device.Screen(output));
            }
        }
    }
}
