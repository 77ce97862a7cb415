/*
 * Tests the flow between title, demo, game and pause modes, quitting, the sound setting and cheat
 * keys, and the resource loader's error for a missing asset. Input comes from the harness's Tap,
 * which presses a key for one step and releases it the next. Persisted settings are checked by
 * building a new GameSettings, which reads from the shared saves folder.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using TerrainRaider.Data;
using TerrainRaider.Resources;

namespace TerrainRaider.Tests;

public class GameFlowTests
{
    [Fact]
    public void LoadAllThrowsResourceLoadExceptionForAMissingAsset()
    {
        // The content root is the temp folder, where no asset exists, so loading fails on the
        // first asset; the message must name its path.
        var resources = new ResourceManager(new ContentManager(new GameServiceContainer(), Path.GetTempPath()));

        var error = Assert.Throws<ResourceLoadException>(() => resources.LoadAll(null!));

        Assert.Contains("Graphics/Player/spr_player_0", error.Message);
    }

    [Fact]
    public void TitleShowsItsThreePagesThenTheDemoOnlyWhenARecordingExists()
    {
        GameWorld empty = Harness.NewWorld();
        // With no recording the title keeps cycling and never enters the demo, even past its full
        // length.
        empty.Step(1800 + 300);
        Assert.Equal(GameMode.Title, empty.Mode);

        GameWorld player = Harness.StartedGame();
        Harness.PlayRecordedLife(player);
        GameWorld title = Harness.NewWorld(freshSaves: false);
        // The three title pages last 300, 300 and 1200 steps; one step short of their sum the
        // title still shows, and the next step starts the demo.
        title.Step(300 + 300 + 1200 - 1);
        Assert.Equal(GameMode.Title, title.Mode);
        title.Step();
        Assert.Equal(GameMode.Demo, title.Mode);
    }

    [Fact]
    public void FireOnTheTitleStartsAGameInMountainsWithThreeLives()
    {
        GameWorld world = Harness.NewWorld();

        world.Tap(Keys.Space);

        Assert.Equal(GameMode.Game, world.Mode);
        Assert.Equal(3, world.Lives);
        Assert.Equal(Zone.Mountains, world.Zone);
        Assert.True(world.Player is { Alive: true });
    }

    [Fact]
    public void PauseMenuResumesQuitsToTitleAndQuitsToDesktop()
    {
        GameWorld world = Harness.StartedGame();
        world.Step(10);
        // Saved so the pause can be shown to freeze game time.
        int step = world.GameStep;

        world.Tap(Keys.P);
        // Escape while paused must not exit, unlike on the title.
        world.Tap(Keys.Escape);
        world.Step(5);
        Assert.Equal(GameMode.Paused, world.Mode);
        Assert.False(world.ExitRequested);
        world.Tap(Keys.P);
        Assert.Equal(GameMode.Game, world.Mode);
        // Across both taps and five paused steps only one game step passes, so game time stands
        // still while paused.
        Assert.Equal(step + 1, world.GameStep);

        world.Tap(Keys.P);
        world.Step(5);
        // In the pause menu, the entry reached with Down quits to the title, which is expected to
        // reset the score.
        world.Tap(Keys.Down);
        world.Step(5);
        world.Tap(Keys.Space);
        Assert.Equal(GameMode.Title, world.Mode);
        Assert.Equal(0, world.Score);

        world.Tap(Keys.Space);
        world.Tap(Keys.P);
        world.Step(5);
        // The entry reached with Up exits; Enter works as the confirm key as well as Space.
        world.Tap(Keys.Up);
        world.Step(5);
        world.Tap(Keys.Enter);
        Assert.True(world.ExitRequested);
    }

    [Fact]
    public void EscapeLeavesTheGame()
    {
        GameWorld world = Harness.NewWorld();

        world.Tap(Keys.Escape);

        Assert.True(world.ExitRequested);
    }

    [Fact]
    public void MTogglesSoundSavesItAndSoundPlaysOnlyInAGame()
    {
        GameWorld world = Harness.NewWorld();
        // Sound stays silent on the title and starts once a game begins.
        Assert.False(world.SoundEnabled);
        world.Tap(Keys.Space);
        Assert.True(world.SoundEnabled);

        world.Tap(Keys.M);

        Assert.False(world.SoundEnabled);
        // A new GameSettings reads the saved value, showing that M writes the setting through.
        Assert.False(new GameSettings().SoundEnabled);
        world.Tap(Keys.M);
        Assert.True(world.SoundEnabled);
        Assert.True(new GameSettings().SoundEnabled);
    }

    [Fact]
    public void CheatKeysWorkOnlyInCheatMode()
    {
        GameWorld plain = Harness.StartedGame();
        // Without cheat mode, G and B are ignored.
        plain.Tap(Keys.G);
        plain.Tap(Keys.B);
        Assert.False(plain.GodMode);
        Assert.False(plain.DebugMode);

        GameWorld cheat = Harness.StartedGame(cheatMode: true);
        cheat.Tap(Keys.B);
        cheat.Tap(Keys.G);
        Assert.True(cheat.DebugMode);
        Assert.True(cheat.Player!.GodMode);
        // In god mode, 400 steps diving downward must not kill the ship.
        cheat.Step(400, Keys.Down);
        Assert.False(cheat.PlayerDead);

        var ship = cheat.Player;
        cheat.Tap(Keys.F10);
        // F10 replaces the ship with a new one that keeps god mode and costs no life.
        Assert.NotSame(ship, cheat.Player);
        Assert.True(cheat.Player!.GodMode);
        Assert.Equal(3, cheat.Lives);
    }
}
