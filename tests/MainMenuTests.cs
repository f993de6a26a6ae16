/*
 * Tests the main menu: creating a CA from the New CA panel, default and taken names, the load
 * list, instructions, settings and quitting. Each test starts from a new Game, which opens on the
 * main menu. Restart shows what persists in the data folder, such as deleted saves and chosen
 * settings.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests {

    static string Field() {
        return Game.Find<InputField>().text;
    }

    // A choice is marked by its opaque background.
    static bool Marked(string choice) {
        return Game.Named(choice).transform.GetChild(0).GetComponent<Image>().color.a == 1;
    }

    [Fact]
    public void NewCAPanelCreatesABoardOfTheChosenSizeAndGrid() {
        Game game = new Game();
        game.Do("click New CA");
        Assert.Equal("CA", Field());
        Assert.Contains("48", Game.Texts());
        Assert.Contains("80", Game.Texts());
        Assert.Contains("New Square CA", Game.Texts());

        // The default size shows as 48 and 80. On a hexagonal grid, Width 2 shows 32, and the
        // board built from it is 32 wide.
        game.Do("click Hexagonal", "slide Width 2");
        Assert.Contains("32", Game.Texts());
        game.Do("click New Hexagonal CA");
        Assert.NotNull(Game.Named("HexCA(Clone)"));
        Assert.Equal((32, 80), (Game.Manager().Grid.Width, Game.Manager().Grid.Height));
        // Creating a CA opens the tab menu with the Board tab marked by its sprite.
        Assert.Equal("SelectedTab", Game.Named("Board").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void DefaultNameSkipsSavedNamesAndCancelReturnsToTheMainButtons() {
        Game game = new Game();
        game.Do("click New CA", "click New Square CA", "click More", "click Save", "click More", "click Main Menu",
            "click New CA");
        // The first default name is CA, and once CA is saved the next default is CA0.
        Assert.Equal("CA0", Field());
        game.Do("click Cancel");
        Assert.Equal(new[] { "New CA", "Load CA", "Instructions", "Settings", "Quit" }, Game.Texts());
    }

    [Fact]
    public void EmptyOrTakenNamesAreRefusedOrConfirmed() {
        Game game = new Game();
        game.Do("click New CA", "type NameField", "click New Square CA");
        // An empty name builds nothing and leaves the Properties panel open.
        Assert.Null(Game.Named("SquareCA(Clone)"));
        Assert.NotNull(Game.Named("Properties(Clone)"));

        game.Do("type NameField Wire World", "slide Height 2", "click New Square CA");
        // Wire World is a preset's name, so creating asks before replacing it. Cancel keeps both
        // the name and the Height of 2.
        Assert.NotNull(Game.Named("ReplacePrompt(Clone)"));
        game.Do("click Cancel");
        Assert.Equal("Wire World", Field());
        Assert.Equal(2, Game.Named("Height").GetComponent<Slider>().value);

        game.Do("click New Square CA", "click Replace");
        // Replace builds the new 48 × 32 board under the taken name.
        Assert.Equal((48, 32), (Game.Manager().Grid.Width, Game.Manager().Grid.Height));
        Assert.Equal("Wire World", Game.Manager().GetCurrentSaveName());
    }

    [Fact]
    public void LoadMenuListsOpensAndDeletesSaves() {
        Game game = new Game();
        game.Do("click New CA", "type NameField Mine", "click Hexagonal", "click New Hexagonal CA", "click More", "click Save",
            "click More", "click Main Menu", "click Load CA");
        // Each save lists its name, its grid and size, then its Delete button. The new hexagonal
        // save at the default size comes after the three presets.
        Assert.Equal(new[] { "Cancel", "Game Of Life", "Square\n48x80", "Delete", "Brians Brain", "Square\n48x80", "Delete",
            "Wire World", "Square\n48x80", "Delete", "Mine", "Hexagonal\n48x80", "Delete" }, Game.Texts());

        // Delete#4 is Mine's button, and the deletion still holds after a restart.
        game.Do("click Delete#4");
        Assert.DoesNotContain("Mine", Game.Texts());
        game.Do("click Cancel");
        Assert.Contains("Load CA", Game.Texts());

        game = game.Restart();
        game.Do("click Load CA");
        Assert.DoesNotContain("Mine", Game.Texts());
        game.Do("click Brians Brain");
        Assert.Equal("Brians Brain", Game.Manager().GetCurrentSaveName());
    }

    [Fact]
    public void InstructionsReturnToTheMainMenu() {
        Game game = new Game();
        game.Do("click Instructions");
        Assert.Contains(Game.Texts(), t => t.StartsWith("Make a new CA"));
        game.Do("click Main Menu");
        Assert.Contains("Load CA", Game.Texts());
    }

    [Fact]
    public void SettingsAreMarkedKeptAcrossRestartsAndLargeBoardsUseBigChunks() {
        Game game = new Game();
        game.Do("click Settings");
        Assert.True(Marked("Manual"));
        Assert.True(Marked("Default"));
        Assert.False(Marked("Auto"));
        game.Do("click Automatic", "click Large");
        Assert.True(Marked("Auto"));
        Assert.False(Marked("Default"));
        game.Do("click Done");
        Assert.Null(Game.Named("SettingsPopup(Clone)"));
        Assert.Contains("Load CA", Game.Texts());

        game = game.Restart();
        game.Do("click Settings");
        Assert.True(Marked("Auto"));
        Assert.True(Marked("Large"));
        game.Do("click Done", "click New CA");
        // Large doubles the default size to 96 by 160.
        Assert.Contains("96", Game.Texts());
        Assert.Contains("160", Game.Texts());
    }

    [Fact]
    public void QuitEndsThePlayer() {
        Game game = new Game();
        game.Do("click Quit");
        Assert.True(Host.QuitRequested);
    }
}
