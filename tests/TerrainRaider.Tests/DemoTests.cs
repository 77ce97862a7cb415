/*
 * Tests the demo. A life flown in a started game is saved to the saves folder. A new world built
 * with freshSaves false shares that folder and replays the life from the title. Ship positions are
 * compared step by step against what was flown. The DemoRecorder's playback lookup is also checked
 * directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TerrainRaider.Data;

namespace TerrainRaider.Tests;

public class DemoTests
{
    /// <summary>
    /// Setting StartDemo and taking one step must switch to Demo. The loop then steps until the
    /// mode leaves Demo. It returns how many recorded positions were matched, so the caller can
    /// check that every flown step was replayed.
    /// </summary>
    private static int ReplayDemo(GameWorld world, Dictionary<int, Vector2> flown)
    {
        world.StartDemo = true;
        world.Step();
        Assert.Equal(GameMode.Demo, world.Mode);
        int matched = 0;
        while (world.Mode == GameMode.Demo)
        {
            world.Step();
            // Only steps with a live ship and a recorded entry are compared; steps after the crash
            // or before the ship appears are skipped.
            if (world.Player is { Alive: true } ship && flown.TryGetValue(world.GameStep, out Vector2 recorded))
            {
                Assert.Equal(recorded, ship.Position);
                matched++;
            }
        }
        return matched;
    }

    [Fact]
    public void ARecordedLifeIsSavedAndReplayedOnEveryDemo()
    {
        Dictionary<int, Vector2> flown = Harness.PlayRecordedLife(Harness.StartedGame());
        GameWorld world = Harness.NewWorld(freshSaves: false);

        Assert.Equal(flown.Count, ReplayDemo(world, flown));
        // A second full replay must match again, so the recording is kept between demos;
        // afterwards the world is back on the title.
        Assert.Equal(flown.Count, ReplayDemo(world, flown));
        Assert.Equal(GameMode.Title, world.Mode);
    }

    [Fact]
    public void FireDuringTheDemoStartsAGame()
    {
        Harness.PlayRecordedLife(Harness.StartedGame());
        GameWorld world = Harness.NewWorld(freshSaves: false);
        world.StartDemo = true;
        world.Step(30);

        world.Tap(Keys.Space);

        Assert.Equal(GameMode.Game, world.Mode);
        // Three lives shows fire began a new game rather than taking over the demo's life.
        Assert.Equal(3, world.Lives);
    }

    [Fact]
    public void PlaybackMatchesRecordedStepsAndEndsAfterTheLast()
    {
        // A fresh folder, so no earlier recording is picked up.
        Harness.FreshSaves();
        var demo = new DemoRecorder();
        demo.BeginRecording();
        demo.RecordStep(5, 1, 0, true, false);
        demo.RecordStep(7, 0, 1, false, true);
        demo.BeginPlayback();

        Assert.True(demo.TryGetPlayback(5, out int x, out int y, out bool fire, out bool bomb));
        Assert.Equal((1, 0, true, false), (x, y, fire, bomb));
        // Step 6 was never recorded but lies before the last recorded step, so playback is
        // expected to give neutral input; step 8 is past step 7 and ends playback with false.
        Assert.True(demo.TryGetPlayback(6, out x, out y, out fire, out bomb));
        Assert.Equal((0, 0, false, false), (x, y, fire, bomb));
        Assert.False(demo.TryGetPlayback(8, out _, out _, out _, out _));
    }
}
