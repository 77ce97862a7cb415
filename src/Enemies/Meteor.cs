/*
 * A hazard that moves left 5 pixels per update and, from the second playthrough on, also sinks 1
 * pixel per update; it cannot be shot down and awards no score.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Enemies;

public sealed class Meteor : EnemyBase
{
    private float _animation;

    public Meteor(Vector2 position)
    {
        Position = position;
        Width = 16;
        Height = 16;
        Origin = new Vector2(8, 8);
        Depth = GameConstants.DEPTH_ENEMY_METEOR;
    }

    public override void Update(GameWorld world)
    {
        base.Update(world);
        Position.X -= 5f;
        if (world.Playthrough > 1)
            Position.Y += 1;
        _animation = (_animation + 0.25f) % 3f;
    }

    /// <summary>
    /// Empty override: projectile hits neither score nor destroy a meteor.
    /// </summary>
    public override void HitByProjectile(GameWorld world, bool fromBomb)
    {
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
        => DrawFrame(spriteBatch, resources, ResourceManager.MeteorFrame((int)_animation), tint);
}
