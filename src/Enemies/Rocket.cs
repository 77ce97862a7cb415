/*
 * A ground rocket that, in the Mountains, CityWall and CityTarget zones, waits for a live player
 * within 200 pixels horizontally, counts down a random 0.1–2 second delay and then launches upward
 * with growing speed, switching to the launched score. Once primed it launches even if the player
 * moves away. In other zones the delay is 0, so it never primes and stays grounded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Enemies;

public sealed class Rocket : EnemyBase
{
    private float _speed = 0.4f;
    private bool _launchConfigured;
    private float _launchDelay;
    private float _launchCountdown;
    private bool Primed { get; set; }
    private bool Launched { get; set; }
    private float _animation;

    public Rocket(Vector2 position)
    {
        Position = position;
        Width = 16;
        Height = 32;
        Origin = new Vector2(8, 16);
        Depth = GameConstants.DEPTH_INSTANCES;
        ScoreValue = GameConstants.SCORE_ROCKET_GROUND;
    }

    public override void Update(GameWorld world)
    {
        base.Update(world);
        if (!Alive)
            return;

        if (!_launchConfigured)
        {
            _launchConfigured = true;
            // Chosen on the first live update rather than in the constructor, since only Update
            // has the world's zone and random source.
            _launchDelay = world.Zone is Zone.Mountains or Zone.CityWall or Zone.CityTarget
                ? world.RandomRange(0.1f, 2f)
                : 0f;
        }

        if (!Primed && _launchDelay > 0 && world.Player is { Alive: true } player &&
            MathF.Abs(Position.X - player.Position.X) < 200)
        {
            Primed = true;
            // Multiplying by ROOM_SPEED turns the delay into a countdown measured in updates.
            _launchCountdown = _launchDelay * GameConstants.ROOM_SPEED;
        }

        if (Primed && !Launched)
        {
            _launchCountdown--;
            if (_launchCountdown <= 0)
            {
                Launched = true;
                ScoreValue = GameConstants.SCORE_ROCKET_LAUNCHED;
                if (world.SoundEnabled)
                    world.Resources.Play(ResourceKey.SfxEnemyRocket, 1f);
            }
        }

        if (Launched)
        {
            _speed += 0.1f;
            Position.Y -= _speed;
        }

        _animation += 0.5f;
    }

    protected override void OnDestroyed(GameWorld world, bool fromBomb)
    {
        world.SpawnExplosion(Position, ScoreValue.ToString(), 0.5f);
        Alive = false;
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
    {
        // Frame 0 while idle, 1–3 while primed, 4–6 once launched, each state cycling through its
        // three frames.
        int frame = Launched ? 4 + (int)_animation % 3 : Primed ? 1 + (int)_animation % 3 : 0;
        DrawFrame(spriteBatch, resources, ResourceManager.RocketFrame(frame), tint);
    }
}
