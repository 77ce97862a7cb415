/*
 * Shared base for shootable enemies: HitByProjectile awards ScoreValue once and then hands off to
 * OnDestroyed, which subclasses override to add effects or replace the default
 * explosion-and-remove.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Enemies;

public abstract class EnemyBase : Entity
{
    protected bool Explode { get; set; }
    protected int ScoreValue { get; set; }

    public virtual void HitByProjectile(GameWorld world, bool fromBomb)
    {
        if (!Alive || Explode)
            return;
        // Set before OnDestroyed runs, so any hit arriving while destruction is in progress is
        // stopped by the guard above.
        Explode = true;
        world.AddScore(ScoreValue);
        OnDestroyed(world, fromBomb);
    }

    protected virtual void OnDestroyed(GameWorld world, bool fromBomb)
    {
        world.SpawnExplosion(Position, null, 0.5f);
        Alive = false;
    }

    public override void Update(GameWorld world)
        => CullIfLeftScreen(world);

    protected void DrawFrame(SpriteBatch spriteBatch, ResourceManager resources, ResourceKey key, Color tint)
    {
        Texture2D? texture = resources.GetTexture(key);
        if (texture is null)
            return;
        // Size follows the texture on every successful draw, so constructor sizes only hold until
        // then; Origin is centred only while still zero, so a subclass-set Origin is kept.
        Width = texture.Width;
        Height = texture.Height;
        if (Origin == Vector2.Zero)
            Origin = new Vector2(texture.Width / 2f, texture.Height / 2f);
        spriteBatch.Draw(texture, Position, null, tint, 0, Origin, 1, SpriteEffects.None, 0);
    }
}
