/*
 * A flying enemy that weaves around a centre point drifting left 3 pixels per update, plays its
 * sound once on first becoming visible, fires a Missile on a timer and, when destroyed while the
 * player still lives, drops a Parachute.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Player;
using TerrainRaider.Resources;

namespace TerrainRaider.Enemies;

public sealed class Gunship : EnemyBase
{
    private Vector2 _centre;
    private float _timer;
    private float _animation;
    private bool _playedSound;
    private float _shootCountdown = 30f;

    public Gunship(Vector2 position)
    {
        Position = position;
        _centre = position;
        Width = 32;
        Height = 16;
        Origin = new Vector2(16, 8);
        Depth = GameConstants.DEPTH_INSTANCES;
        ScoreValue = GameConstants.SCORE_GUNSHIP;
    }

    public override void ShiftX(float offset)
    {
        base.ShiftX(offset);
        _centre.X += offset;
    }

    public override void Update(GameWorld world)
    {
        base.Update(world);
        if (!Alive)
            return;

        // Horizontal wobble of ±10 px repeats every 36 updates (10° per update); the vertical one
        // uses half the angle, so it repeats every 72.
        float angle = MathHelper.ToRadians(_timer * 10f);
        Position.X = _centre.X + 10f * MathF.Sin(angle);
        Position.Y = _centre.Y + 10f * MathF.Cos(angle / 2);
        _centre.X -= 3f;
        _timer++;
        _animation = (_animation + 0.25f) % 5f;

        if (!_playedSound && IsVisible(world.CameraX, world.CameraY, GameConstants.VISIBILITY_BORDER))
        {
            _playedSound = true;
            if (world.SoundEnabled)
                world.Resources.Play(ResourceKey.SfxEnemyGunship, 1f);
        }

        // First missile comes after 30 updates, then one every 60, spawned 20 px to the left of
        // the ship.
        if (--_shootCountdown <= 0)
        {
            _shootCountdown = 60f;
            world.Spawn(new Missile(Position + new Vector2(-20, 2)));
            if (world.SoundEnabled)
                world.Resources.Play(ResourceKey.SfxEnemyRocket, 1f);
        }
    }

    protected override void OnDestroyed(GameWorld world, bool fromBomb)
    {
        base.OnDestroyed(world, fromBomb);
        if (!world.PlayerDead && world.Player is { Alive: true })
            world.Spawn(new Parachute(Position));
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
        => DrawFrame(spriteBatch, resources, ResourceManager.GunshipFrame((int)_animation), tint);
}
