/*
 * An enemy projectile, spawned by the gunship, that flies left with increasing speed and can
 * itself be shot for SCORE_MISSILE.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Enemies;

public sealed class Missile : EnemyBase
{
    private float _speed = 4f;
    private float _animation;

    public Missile(Vector2 position)
    {
        Position = position;
        Width = 16;
        Height = 8;
        Origin = new Vector2(8, 4);
        Depth = GameConstants.DEPTH_INSTANCES;
        ScoreValue = GameConstants.SCORE_MISSILE;
    }

    public override void Update(GameWorld world)
    {
        base.Update(world);
        // Speed grows before moving, so the first step is 4.1 px and the tenth is 5 px.
        _speed += 0.1f;
        Position.X -= _speed;
        // Each of the 3 frames shows for two updates.
        _animation = (_animation + 0.5f) % 3f;
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
        => DrawFrame(spriteBatch, resources, ResourceManager.MissileFrame((int)_animation), tint);
}
