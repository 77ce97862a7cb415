/*
 * A ground pickup that, when shot, refills fuel to 100 and starts the player's engine boost before
 * the standard explosion; it scores SCORE_FUEL_TANK.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Enemies;

public sealed class FuelBoost : EnemyBase
{
    public FuelBoost(Vector2 position)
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
        world.Fuel = 100;
        // Skipped when there is no player; the fuel refill above still happens.
        world.Player?.ActivateEnginesBoost(world);
        base.OnDestroyed(world, fromBomb);
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
        => DrawFrame(spriteBatch, resources, ResourceKey.FuelBoost, tint);
}
