/*
 * A ground target whose dish animation sweeps back and forth; shooting it also destroys every
 * live, visible Rocket, each awarding its own score and showing a score explosion.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Enemies;

public sealed class RadarDish : EnemyBase
{
    private bool _forward = true;
    private float _animation;

    public RadarDish(Vector2 position)
    {
        Position = position;
        Width = 16;
        Height = 16;
        Origin = new Vector2(8, 16);
        Depth = GameConstants.DEPTH_INSTANCES;
        ScoreValue = GameConstants.SCORE_RADAR_DISH;
    }

    public override void Update(GameWorld world)
    {
        base.Update(world);
        // Ping-pongs between 0 and 8.9 in steps of 0.1, so the cast frame index runs 0 to 8 and
        // back; the early return skips the lower-bound check on the turn-around frame.
        _animation += _forward ? 0.1f : -0.1f;
        if (_animation >= 8.9f)
        {
            _animation = 8.9f;
            _forward = false;
            return;
        }
        if (_animation <= 0)
        {
            _animation = 0;
            _forward = true;
        }
    }

    protected override void OnDestroyed(GameWorld world, bool fromBomb)
    {
        base.OnDestroyed(world, fromBomb);
        // Snapshot, so explosions spawned by the rockets don't alter the collection being walked.
        foreach (Entity entity in world.Entities.ToArray())
        {
            if (entity is Rocket rocket && entity.Alive && rocket.IsVisible(world.CameraX, world.CameraY, GameConstants.VISIBILITY_BORDER))
                rocket.HitByProjectile(world, fromBomb);
        }
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
        => DrawFrame(spriteBatch, resources, ResourceManager.RadarFrame((int)_animation), tint);
}
