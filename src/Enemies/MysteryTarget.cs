/*
 * A ground target whose score depends on a variant number and which, when shot, explodes showing
 * its score as text instead of the plain explosion.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Enemies;

public sealed class MysteryTarget : EnemyBase
{
    public MysteryTarget(Vector2 position, int variant = 0)
    {
        Position = position;
        Width = 16;
        Height = 16;
        Origin = new Vector2(8, 16);
        Depth = GameConstants.DEPTH_INSTANCES;
        // Variants 1 and 2 pick the second and third scores; 0 and any other value fall back to
        // the first.
        ScoreValue = variant switch
        {
            1 => GameConstants.SCORE_MYSTERY_2,
            2 => GameConstants.SCORE_MYSTERY_3,
            _ => GameConstants.SCORE_MYSTERY_1,
        };
    }

    protected override void OnDestroyed(GameWorld world, bool fromBomb)
    {
        world.SpawnExplosion(Position, ScoreValue.ToString(), 0.5f);
        Alive = false;
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
        => DrawFrame(spriteBatch, resources, ResourceKey.MysteryTarget, tint);
}
