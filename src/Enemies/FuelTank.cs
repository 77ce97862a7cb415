/*
 * A ground target that, when shot, tops up fuel by 25 before the standard explosion and removal.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Enemies;

public sealed class FuelTank : EnemyBase
{
    public FuelTank(Vector2 position)
    {
        Position = position;
        Width = 16;
        Height = 16;
        Origin = new Vector2(8, 16);
        Depth = GameConstants.DEPTH_INSTANCES;
        ScoreValue = GameConstants.SCORE_FUEL_TANK;
    }

    protected override void OnDestroyed(GameWorld world, bool fromBomb)
    {
        // Capped at 100: at 50 fuel the result is 75, at 90 it is min(100, 115) = 100.
        world.Fuel = Math.Min(100f, world.Fuel + 25f);
        base.OnDestroyed(world, fromBomb);
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
        => DrawFrame(spriteBatch, resources, ResourceKey.FuelTank, tint);
}
