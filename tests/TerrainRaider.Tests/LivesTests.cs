/*
 * Tests lives and the high score table. Crash holds Down until the player dies. The checks cover
 * the respawn delay, a life regained at a higher score, the return to the title after the last
 * life, and the saved ranking, read back through a new HighScoreTable.
 */
using Microsoft.Xna.Framework.Input;
using TerrainRaider.Data;

namespace TerrainRaider.Tests;

public class LivesTests
{
    /// <summary>
    /// Fails if the ship is not dead within 1000 steps.
    /// </summary>
    private static void Crash(GameWorld world) => world.StepUntil(w => w.PlayerDead, 1000, Keys.Down);

    [Fact]
    public void ACrashCostsALifeAndTheLastEndsTheGameWithTheScoreRankedAndSaved()
    {
        GameWorld world = Harness.StartedGame();

        Crash(world);
        world.Step(298);
        Assert.True(world.PlayerDead);
        // Still dead after 298 steps; the respawn comes on the 299th step after the crash is seen.
        world.Step();
        Assert.False(world.PlayerDead);
        Assert.True(world.Player is { Alive: true });
        Assert.Equal(2, world.Lives);

        Crash(world);
        world.Step(300);
        world.Score = 12000;
        // Raising the score to 12000 is expected to give back the life just lost, leaving 2.
        world.Step();
        Assert.Equal(2, world.Lives);
        Crash(world);
        world.Step(300);
        Assert.Equal(GameMode.Game, world.Mode);
        // Three starting lives plus the one regained: the game ends on the fourth crash.
        Crash(world);
        world.Step(300);

        Assert.Equal(GameMode.Title, world.Mode);
        Assert.Equal(world.Score, world.HighScore);
        Assert.Equal([world.Score, 10000], new HighScoreTable().Ranks[..2]);
    }

    [Fact]
    public void HighScoreTableTakesOnlyScoresAboveTenthPlaceAndKeepsTiesInOrder()
    {
        Harness.FreshSaves();
        var table = new HighScoreTable();

        // TryInsert returns the index where the score landed; the second 20000 goes after the
        // first, so tied scores keep their insertion order.
        Assert.Equal(0, table.TryInsert(10000));
        Assert.Equal(1, table.TryInsert(20000));
        Assert.Equal(2, table.TryInsert(20000));
        Assert.Equal(3, table.TryInsert(15000));

        // The table is read back from the saves, with the places below the inserted scores holding
        // 10000.
        Assert.Equal([20000, 20000, 15000, 10000, 10000, 10000, 10000, 10000, 10000, 10000], new HighScoreTable().Ranks);
    }
}
