/*
 * Tests the zone order and timing, the City Interior layout, and tile collision shapes. A single
 * god-mode playthrough, built lazily and shared by the two tests that read it, shoots each visible
 * end-level base and records zone changes and City Interior tiles. The tile Kind is not public, so
 * it is read by reflection.
 */
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TerrainRaider.Enemies;
using TerrainRaider.Player;
using TerrainRaider.Terrain;

namespace TerrainRaider.Tests;

public class TerrainTests
{
    private static readonly PropertyInfo KindProperty =
        typeof(TerrainTile).GetProperty("Kind", BindingFlags.Instance | BindingFlags.NonPublic)!;

    /// <summary>
    /// One playthrough flown in god mode, shooting the end-level base once it shows. Records the
    /// step each zone began and every City interior building tile as it was laid.
    /// </summary>
    private sealed class Flight
    {
        public readonly List<(Zone Zone, int Step)> Zones = [];
        public readonly List<(TerrainKind Kind, float Offset)> CityInteriorTiles = [];

        public Flight()
        {
            GameWorld world = Harness.StartedGame(cheatMode: true);
            // In cheat mode G turns on god mode, so the idle ship survives the whole playthrough.
            world.Tap(Keys.G);
            var seen = new HashSet<TerrainTile>();
            Zones.Add((world.Zone, 0));
            // Stops after 30000 steps, or once the playthrough count moves past 1.
            for (int step = 1; step <= 30000 && world.Playthrough == 1; step++)
            {
                world.Step();
                if (world.Zone != Zones[^1].Zone)
                    Zones.Add((world.Zone, step));
                // The list is copied because hits add entities, such as explosions, while it is
                // being walked.
                foreach (Entity entity in world.Entities.ToArray())
                {
                    if (entity is EndLevelBase target && target.IsVisible(world.CameraX, world.CameraY))
                        target.HitByProjectile(world, fromBomb: false);
                    // Each tile is logged once, when first seen, with its height below the
                    // camera's top.
                    if (world.Zone == Zone.CityInterior && entity is TerrainTile tile && seen.Add(tile))
                        CityInteriorTiles.Add(((TerrainKind)KindProperty.GetValue(tile)!, tile.Position.Y - world.CameraY));
                }
            }
        }
    }

    /// <summary>
    /// Lazy, so the long flight runs once and both tests share its record.
    /// </summary>
    private static readonly Lazy<Flight> Flown = new(() => new Flight());

    [Fact]
    public void ZonesFollowInOrderAfterFortyFiveCountedSeconds()
    {
        var zones = Flown.Value.Zones;

        Assert.Equal(
            [Zone.Mountains, Zone.Caves, Zone.Meteors, Zone.CityWall, Zone.CityInterior, Zone.CityTarget, Zone.Cleared, Zone.Mountains],
            zones.Select(z => z.Zone));
        // The first four zones must each last 2700 to 3300 steps, that is 45 to 55 seconds at 60
        // steps a second.
        for (int i = 1; i < 5; i++)
            Assert.InRange(zones[i].Step - zones[i - 1].Step, 45 * 60, 55 * 60);
    }

    [Fact]
    public void CityInteriorIsACorridorWhoseFloorRisesAndFalls()
    {
        var tiles = Flown.Value.CityInteriorTiles;

        // Ceiling tiles within 400 below the camera top, plus floor tiles both above and below
        // 200, show a corridor whose floor changes height.
        Assert.Contains(tiles, t => t.Kind == TerrainKind.BuildingCeiling && t.Offset is > 0 and < 400);
        Assert.Contains(tiles, t => t.Kind == TerrainKind.BuildingFloor && t.Offset < 200);
        Assert.Contains(tiles, t => t.Kind == TerrainKind.BuildingFloor && t.Offset > 200);
    }

    /// <summary>
    /// Each case gives a point inside a tile at 100,100: floors hit low but not high, WallLeft hits
    /// at the right but not the left, the sloped pieces split on a diagonal, and BuildingMid hits
    /// in the middle.
    /// </summary>
    [Theory]
    [InlineData(TerrainKind.Floor, 2, 5, false)]
    [InlineData(TerrainKind.Floor, 2, 14, true)]
    [InlineData(TerrainKind.WallLeft, 2, 5, false)]
    [InlineData(TerrainKind.WallLeft, 14, 5, true)]
    [InlineData(TerrainKind.FloorUp1, 2, 2, false)]
    [InlineData(TerrainKind.FloorUp1, 12, 12, true)]
    [InlineData(TerrainKind.CeilingDown1, 2, 12, false)]
    [InlineData(TerrainKind.CeilingDown1, 12, 2, true)]
    [InlineData(TerrainKind.BuildingMid, 6, 6, true)]
    public void TilesCollideOnlyWithinTheirShape(TerrainKind kind, int x, int y, bool hits)
    {
        var tile = new TerrainTile(new Vector2(100, 100), kind);
        // A bullet is a 3 by 1 probe whose top-left corner sits at the point given.
        var probe = new PlayerBullet(new Vector2(100 + x, 100 + y + 2), 0);

        Assert.Equal(hits, tile.CollidesWith(probe));
    }
}
