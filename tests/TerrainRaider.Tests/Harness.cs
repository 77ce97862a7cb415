using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using TerrainRaider.Audio;
using TerrainRaider.Data;
using TerrainRaider.Resources;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TerrainRaider.Tests;

/// <summary>
/// Builds a GameWorld as Game1 joins it, without a window, over saves in a fresh folder.
/// </summary>
internal static class Harness
{
    private static readonly PropertyInfo KeyboardStateProperty =
        typeof(GameContext).GetProperty("KeyboardState", BindingFlags.Instance | BindingFlags.NonPublic)!;
    private static readonly PropertyInfo PreviousKeyboardStateProperty =
        typeof(GameContext).GetProperty("PreviousKeyboardState", BindingFlags.Instance | BindingFlags.NonPublic)!;

    /// <summary>Points the saves at a new empty folder; worlds built after it share that folder.</summary>
    public static string FreshSaves()
    {
        string dir = Directory.CreateTempSubdirectory("terrainraider").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
        return dir;
    }

    public static GameWorld NewWorld(bool cheatMode = false, bool freshSaves = true)
    {
        if (freshSaves)
            FreshSaves();
        var resources = new ResourceManager(new ContentManager(new GameServiceContainer()));
        return new GameWorld(new GameContext(), resources, new AudioManager(resources), new HighScoreTable(),
            new GameSettings(), new DemoRecorder(), cheatMode);
    }

    /// <summary>Holds the keys for the given number of steps, as Game1 polls them once a step.</summary>
    public static void Step(this GameWorld world, int steps = 1, params Keys[] keys)
    {
        for (int i = 0; i < steps; i++)
        {
            PreviousKeyboardStateProperty.SetValue(world.Context, KeyboardStateProperty.GetValue(world.Context));
            KeyboardStateProperty.SetValue(world.Context, new KeyboardState(keys));
            world.Update();
        }
    }

    /// <summary>Presses and releases a key, two steps.</summary>
    public static void Tap(this GameWorld world, Keys key)
    {
        world.Step(1, key);
        world.Step();
    }

    /// <summary>Steps until the condition holds; returns the steps taken, or fails past the limit.</summary>
    public static int StepUntil(this GameWorld world, Func<GameWorld, bool> condition, int limit, params Keys[] keys)
    {
        for (int i = 1; i <= limit; i++)
        {
            world.Step(1, keys);
            if (condition(world))
                return i;
        }
        throw new Xunit.Sdk.XunitException($"condition not met in {limit} steps");
    }

    /// <summary>Starts a game from the title with fire.</summary>
    public static GameWorld StartedGame(bool cheatMode = false)
    {
        GameWorld world = NewWorld(cheatMode);
        world.Tap(Keys.Space);
        return world;
    }

    /// <summary>
    /// Plays one life in Mountains: idles long enough to score, then dives into the floor. Returns
    /// the ship's position at every game step of that life and leaves the room restarted.
    /// </summary>
    public static Dictionary<int, Vector2> PlayRecordedLife(GameWorld world)
    {
        var flown = new Dictionary<int, Vector2>();
        for (int i = 0; i < 2000 && !world.PlayerDead; i++)
        {
            world.Step(1, i < 90 ? [Keys.Space] : [Keys.Down, Keys.Space]);
            if (world.Player is { Alive: true } ship)
                flown[world.GameStep] = ship.Position;
        }
        Assert.True(world.PlayerDead);
        world.Step(300);
        return flown;
    }
}
