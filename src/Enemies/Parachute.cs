/*
 * A non-scoring object dropped by a destroyed gunship that falls 1 pixel per update and removes
 * itself 360 pixels below the camera's Y; projectile hits have no effect on it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Enemies;

public sealed class Parachute : EnemyBase
{
    public Parachute(Vector2 position)
    {
        Position = position;
        Width = 16;
        Height = 16;
        Origin = new Vector2(8, 8);
        Depth = GameConstants.DEPTH_ENEMY_PARACHUTE;
    }

    public override void Update(GameWorld world)
    {
        base.Update(world);
        Position.Y += 1;
        // The limit is measured from CameraY, so the cutoff moves with the camera.
        if (Position.Y >= world.CameraY + 360f)
            Alive = false;
    }

    public override void HitByProjectile(GameWorld world, bool fromBomb)
    {
        // Parachutes don't count as targets.
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
        => DrawFrame(spriteBatch, resources, ResourceKey.Parachute, tint);
}
