/*
 * Tests how each enemy reacts to being hit, starting from a game where the ship has held Up for
 * five steps. Some tests fire real bullets or bombs through Step, so collisions decide the
 * outcome. Others call HitByProjectile directly to isolate scoring and side effects. Results are
 * read from score, fuel, camera, the Alive flags and the entity list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TerrainRaider.Enemies;
using TerrainRaider.Player;

namespace TerrainRaider.Tests;

public class EnemyTests
{
    /// <summary>
    /// Five steps of Up move the ship before each test places enemies relative to the ship or the
    /// camera.
    /// </summary>
    private static GameWorld GameAtTheTop()
    {
        GameWorld world = Harness.StartedGame();
        world.Step(5, Keys.Up);
        return world;
    }

    [Fact]
    public void AShotFuelTankScoresAndRefuels()
    {
        GameWorld world = GameAtTheTop();
        world.Fuel = 50;
        // Placed 60 ahead and 8 below the ship, in the line of its bullets.
        var tank = new FuelTank(world.Player!.Position + new Vector2(60, 8));
        world.Spawn(tank);

        // Fire held for 15 steps; at the ten-step firing rate checked in PlayerTests this gives at
        // most two shots.
        world.Step(15, Keys.Space, Keys.Up);

        Assert.False(tank.Alive);
        Assert.Equal(150, world.Score);
        // Fuel is expected to rise by exactly 25, from 50 to 75.
        Assert.Equal(75f, world.Fuel);
        Assert.Contains(world.Entities, e => e is Explosion);
    }

    [Fact]
    public void MeteorsStopBulletsUnharmedAndBurstBombs()
    {
        GameWorld world = GameAtTheTop();
        var meteor = new Meteor(world.Player!.Position + new Vector2(150, 2));
        world.Spawn(meteor);

        // Fire is held for one step only, so a single bullet flies; the meteor 150 ahead is
        // expected to absorb it and survive.
        world.Step(1, Keys.Space, Keys.Up);
        world.Step(11, Keys.Up);

        Assert.True(meteor.Alive);
        Assert.Empty(world.Entities.OfType<PlayerBullet>());
        var bomb = new PlayerBomb(meteor.Position - new Vector2(8, 0));
        world.Spawn(bomb);
        // A spawned bomb does not pass through the firing code, so the counter is set by hand; the
        // check that it returns to 0 shows a burst bomb frees its slot.
        world.ActiveBombs = 1;
        world.Step(1, Keys.Up);
        Assert.False(bomb.Alive);
        Assert.True(meteor.Alive);
        Assert.Equal(0, world.ActiveBombs);
        Assert.Equal(0, world.Score);
    }

    [Fact]
    public void ARadarDishTakesTheVisibleRocketsWithIt()
    {
        GameWorld world = GameAtTheTop();
        var dish = new RadarDish(new Vector2(world.CameraX + 300, 300));
        var far = new Rocket(new Vector2(world.CameraX + 900, 300));
        world.Spawn(dish);
        world.Spawn(new Rocket(new Vector2(world.CameraX + 350, 300)));
        world.Spawn(far);
        // The visible set is taken before the hit, using the same camera test the dish is expected
        // to apply; the rocket at +900 falls outside it.
        var visible = world.Entities.OfType<Rocket>().Where(r => r.IsVisible(world.CameraX, world.CameraY)).ToList();

        dish.HitByProjectile(world, fromBomb: true);

        Assert.All(visible, rocket => Assert.False(rocket.Alive));
        Assert.True(far.Alive);
        // 120 for the dish plus 50 per visible rocket; one visible rocket would give 170.
        Assert.Equal(120 + 50 * visible.Count, world.Score);
    }

    [Fact]
    public void DestroyingAnEndLevelBaseDestroysEveryBaseAndFinishesTheZone()
    {
        GameWorld world = GameAtTheTop();
        var first = new EndLevelBase(new Vector2(world.CameraX + 300, 300));
        var second = new EndLevelBase(new Vector2(world.CameraX + 340, 300));
        world.Spawn(first);
        world.Spawn(second);

        first.HitByProjectile(world, fromBomb: true);
        // This hits a base the first hit is expected to have destroyed already; the total must
        // still be 800.
        second.HitByProjectile(world, fromBomb: true);

        Assert.False(second.Alive);
        Assert.Equal(800, world.Score);
        Assert.True(world.ZoneFinish);
    }

    [Fact]
    public void AShotGunshipDropsAParachuteThatBoostsTheWeapons()
    {
        GameWorld world = GameAtTheTop();
        var gunship = new Gunship(world.Player!.Position + new Vector2(100, 0));
        world.Spawn(gunship);

        gunship.HitByProjectile(world, fromBomb: false);
        // Single fails unless exactly one parachute was dropped.
        Parachute parachute = world.Entities.OfType<Parachute>().Single();
        // Moved onto the ship so the next step's collision collects it.
        parachute.Position = world.Player.Position;
        world.Step(1, Keys.Up);

        Assert.Equal(200, world.Score);
        Assert.False(parachute.Alive);
        Assert.True(world.Player.BoostedWeapons);
        world.Step(1, Keys.Space, Keys.Up);
        // One firing step with boosted weapons must yield three bullets.
        Assert.Equal(3, world.Entities.OfType<PlayerBullet>().Count());
    }

    [Fact]
    public void AFuelBoostFillsTheTankAndSpeedsUpTheScroll()
    {
        GameWorld world = GameAtTheTop();
        world.Fuel = 10;
        var boost = new FuelBoost(new Vector2(world.CameraX + 300, 300));
        world.Spawn(boost);

        boost.HitByProjectile(world, fromBomb: false);
        float cameraX = world.CameraX;
        world.Step(1, Keys.Up);

        Assert.Equal(100f, world.Fuel);
        Assert.True(world.Player!.BoostedEngines);
        // With boosted engines the camera is expected to move exactly 3 in one step.
        Assert.Equal(cameraX + 3f, world.CameraX);
    }
}
