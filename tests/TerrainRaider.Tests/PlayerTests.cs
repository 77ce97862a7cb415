/*
 * Tests the ship's movement box, its firing rate, the two-bomb limit, and the ship's behaviour
 * once fuel is gone.
 */
using Microsoft.Xna.Framework.Input;
using TerrainRaider.Player;

namespace TerrainRaider.Tests;

public class PlayerTests
{
    [Fact]
    public void ShipFliesInsideItsBoxFiresEveryTenStepsAndBurnsFuelForPoints()
    {
        GameWorld world = Harness.StartedGame();

        world.Step(30, Keys.Space, Keys.Right, Keys.Up);

        // Thirty steps with fire held give three bullets: one every ten steps.
        Assert.Equal(3, world.Entities.OfType<PlayerBullet>().Count());
        world.Step(60, Keys.Right, Keys.Up);
        PlayerShip ship = world.Player!;
        // After 90 steps of Right and Up, the ship rests at its box limits: 200 right of and 60
        // below the camera origin.
        Assert.Equal(world.CameraX + 200f, ship.Position.X);
        Assert.Equal(world.CameraY + 60f, ship.Position.Y);
        Assert.Equal(10, world.Score);
        // Those 90 steps are expected to leave the score at 10 and the fuel at 98.2, compared to
        // three decimals.
        Assert.Equal(98.2f, world.Fuel, 3);
    }

    [Fact]
    public void AtMostTwoBombsFlyAtOnce()
    {
        GameWorld world = Harness.StartedGame();

        world.Step(25, Keys.Enter, Keys.Up);

        // Holding the bomb key for 25 steps leaves two bombs, both as entities and in the counter.
        Assert.Equal(2, world.Entities.OfType<PlayerBomb>().Count());
        Assert.Equal(2, world.ActiveBombs);
    }

    [Fact]
    public void WithoutFuelTheShipIgnoresInputAndSinks()
    {
        GameWorld world = Harness.StartedGame();
        world.Step(5, Keys.Up);
        float y = world.Player!.Position.Y;

        world.Fuel = 0;
        world.Step(10, Keys.Up);

        // With no fuel, Up is ignored and the ship drops 1 per step, 10 over 10 steps.
        Assert.Equal(y + 10f, world.Player.Position.Y);
    }
}
