/*
 * Checks that starting a game yields the five main menu texts and three loadable preset names, in
 * order.
 */
using Xunit;

public class StartTests {

    [Fact]
    public void FirstFrameShowsTheMainMenuAndThePresets() {
        // The instance is discarded, so the assertions below read only static state.
        new Game();
        Assert.Equal(new[] { "New CA", "Load CA", "Instructions", "Settings", "Quit" }, Game.Texts());
        Assert.Equal(new[] { "Game Of Life", "Brians Brain", "Wire World" }, DataManager.data.GetLoadableNames());
    }
}
