/*
 * An end-of-level target: destroying any one of them takes every other live EndLevelBase down with
 * it, without awarding their scores, and marks the zone finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Enemies;

public sealed class EndLevelBase : EnemyBase
{
    public EndLevelBase(Vector2 position)
    {
        Position = position;
        Width = 32;
        Height = 32;
        Origin = new Vector2(16, 32);
        Depth = GameConstants.DEPTH_INSTANCES;
        ScoreValue = GameConstants.SCORE_END_LEVEL_BASE;
    }

    protected override void OnDestroyed(GameWorld world, bool fromBomb)
    {
        // Iterates a snapshot, so explosions spawned during the loop are not visited; the instance
        // being destroyed is still Alive here and is exploded and removed like the others.
        foreach (Entity entity in world.Entities.ToArray())
        {
            if (entity is not EndLevelBase b || !entity.Alive)
                continue;
            world.SpawnExplosion(b.Position, null, 0.5f);
            b.Explode = true;
            b.Alive = false;
        }
        world.ZoneFinish = true;
        if (world.SoundEnabled)
            world.Resources.Play(ResourceKey.SfxEnemyBase, 1f);
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
        => DrawFrame(spriteBatch, resources, ResourceKey.EndLevelBase, tint);
}
