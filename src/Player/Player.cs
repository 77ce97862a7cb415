/*
 * Holds the player's ship and its two projectile types. Each update the ship takes input from the
 * live controls, from demo playback in Demo mode, or from an autopilot that steers back to the
 * start spot once all zones are cleared. It then moves within a window tied to the camera, ticks
 * its boost and fuel timers, and spawns bullets and bombs. Death is two-step: Kill only raises a
 * flag, and the next Update plays the explosion, sets PlayerDead and removes the ship. Bombs share
 * a live count in world.ActiveBombs that they decrement when they explode or leave the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Player;

public sealed class PlayerShip : Entity
{
    /// <summary>
    /// Shared by all ships and advanced by every ColourCycleLocal call, so the tint cycles faster
    /// when both boosts are active and both sprites are drawn in the same frame.
    /// </summary>
    private static int _cycle = 1;
    private static float _cycleT;
    private float _weaponsBoostTimer;
    private float _enginesBoostTimer;
    private float _fuelTimer;
    private int _bulletCountdown;
    private int _bombCountdown;
    private float _shipAnimation;
    private float _jetAnimation;
    private bool _die;
    private bool _drawJet;

    public bool GodMode;
    public bool BoostedWeapons;
    public bool BoostedEngines;

    public PlayerShip(Vector2 position, bool godMode)
    {
        Position = position;
        GodMode = godMode;
        Width = 32;
        Height = 18;
        Origin = new Vector2(16, 9);
        Depth = GameConstants.DEPTH_INSTANCES;
        _fuelTimer = GameConstants.ROOM_SPEED;
    }

    public void ActivateWeaponsBoost()
    {
        BoostedWeapons = true;
        _weaponsBoostTimer = 600;
    }

    public void ActivateEnginesBoost(GameWorld world)
    {
        BoostedEngines = true;
        _enginesBoostTimer = 600;
        world.Fuel = 100;
    }

    public void Kill(GameWorld world)
    {
        if (_die || !Alive || GodMode)
            return;
        // The death effects happen on the next Update, not here, so a killed ship still exists
        // until then.
        _die = true;
    }

    public override void Update(GameWorld world)
    {
        if (_die)
        {
            world.Demo.StopRecording(world);
            // Five explosions at random offsets of up to 16 px each way, each with its own random
            // animation speed between 0.1 and 0.5.
            for (int i = 0; i < 5; i++)
            {
                Vector2 offset = new(world.RandomRange(-16f, 16f), world.RandomRange(-16f, 16f));
                world.SpawnExplosion(Position + offset, null, world.RandomRange(0.1f, 0.5f));
            }
            if (world.SoundEnabled)
                world.Resources.Play(ResourceKey.SfxPlayerExplode, 1f);
            world.PlayerDead = true;
            Alive = false;
            return;
        }

        bool fire = world.Input.FireDown;
        bool bomb = world.Input.BombDown;
        int xAxis = world.Input.XAxis;
        int yAxis = world.Input.YAxis;

        if (world.Mode == GameMode.Demo)
        {
            // When playback has no data for this step the demo is over: control returns to the
            // title screen with sound off, and the ship removes itself.
            if (!world.Demo.TryGetPlayback(world.GameStep, out xAxis, out yAxis, out fire, out bomb))
            {
                world.Mode = GameMode.Title;
                world.Title.Begin(world);
                world.SoundEnabled = false;
                world.Audio.StopAll();
                Alive = false;
                return;
            }
        }
        else if (world.ZonesCleared)
        {
            // The target is the start position relative to the camera; each axis becomes the sign
            // of the direction, so a target 30 px right and 2 px up gives xAxis 1, yAxis -1, a
            // diagonal step.
            Vector2 autopilot = new Vector2(world.CameraX + world.PlayerStartX, world.CameraY + world.PlayerStartY) - Position;
            // Within 1 px of the target both axes are zeroed and the ship holds still.
            if (autopilot.LengthSquared() > 1)
            {
                autopilot.Normalize();
                xAxis = Math.Sign(autopilot.X);
                yAxis = Math.Sign(autopilot.Y);
            }
            else
            {
                xAxis = 0;
                yAxis = 0;
            }
        }
        else if (world.Demo.IsRecording && (xAxis != 0 || yAxis != 0 || fire || bomb))
        {
            world.Demo.RecordStep(world.GameStep, xAxis, yAxis, fire, bomb);
        }

        float baseVelocity = 0;
        if (xAxis != 0 || yAxis != 0)
            baseVelocity = BoostedEngines ? GameConstants.PLAYER_SPEED_BOOSTED : GameConstants.PLAYER_SPEED;

        Vector2 movement;
        if (xAxis == 0 && yAxis == 0)
            movement = Vector2.Zero;
        else
        {
            // Normalising keeps diagonal speed equal to straight speed: (1, 1) becomes about
            // (0.707, 0.707) before scaling.
            Vector2 direction = new(xAxis, yAxis);
            if (direction != Vector2.Zero)
                direction.Normalize();
            movement = direction * baseVelocity;
        }

        if (movement.X < -world.ScrollSpeed)
            movement.X = -world.ScrollSpeed;

        if (world.Fuel > 0 || GodMode)
        {
            Position.X += movement.X;
            Position.Y += movement.Y;
        }
        else
        {
            // Out of fuel and not in god mode, input is ignored and the ship sinks 1 px per
            // update.
            Position.Y += 1;
        }

        // Keeps the ship between 40 and 200 px from the camera's left edge and between 60 px from
        // its top and VIEW_HEIGHT.
        Position.X = Math.Clamp(Position.X, world.CameraX + 40f, world.CameraX + 200f);
        Position.Y = Math.Clamp(Position.Y, world.CameraY + 60f, world.CameraY + GameConstants.VIEW_HEIGHT);

        if (BoostedWeapons)
        {
            _weaponsBoostTimer--;
            if (_weaponsBoostTimer <= 0)
                BoostedWeapons = false;
        }
        if (BoostedEngines)
        {
            _enginesBoostTimer--;
            if (_enginesBoostTimer <= 0)
                BoostedEngines = false;
        }

        // Fires every ROOM_SPEED updates. After all zones are cleared it refills fuel; in Game
        // mode it adds the survival score and drains fuel, never below 0; in any other mode
        // nothing changes.
        _fuelTimer--;
        if (_fuelTimer <= 0)
        {
            _fuelTimer = GameConstants.ROOM_SPEED;
            if (world.ZonesCleared)
                world.Fuel = 100;
            else if (world.Mode == GameMode.Game)
            {
                world.AddScore(GameConstants.SCORE_SURVIVAL);
                world.Fuel = Math.Max(0f, world.Fuel - GameConstants.FUEL_DRAIN_PER_SECOND);
            }
        }

        if (!world.ZonesCleared)
        {
            // The countdown drops before the fire check, so with a cooldown of N frames a held
            // fire button shoots every N updates.
            if (_bulletCountdown > 0)
                _bulletCountdown--;
            if (fire && _bulletCountdown == 0)
            {
                world.Spawn(new PlayerBullet(new Vector2(Position.X + 20, Position.Y + 2), 0));
                // Boosted fire adds two more bullets that drift 1 px up and 1 px down per update,
                // fanning out around the middle one.
                if (BoostedWeapons)
                {
                    world.Spawn(new PlayerBullet(new Vector2(Position.X + 20, Position.Y), -1));
                    world.Spawn(new PlayerBullet(new Vector2(Position.X + 20, Position.Y + 4), 1));
                    if (world.SoundEnabled)
                        world.Resources.Play(ResourceKey.SfxShootBoosted, 1f);
                }
                else if (world.SoundEnabled)
                {
                    world.Resources.Play(ResourceKey.SfxShootNormal, 1f);
                }
                _bulletCountdown = GameConstants.BULLET_COOLDOWN_FRAMES;
            }

            if (_bombCountdown > 0)
                _bombCountdown--;
            // Also limited by the world-wide count of live bombs, which PlayerBomb decrements when
            // it explodes or leaves the screen.
            if (bomb && _bombCountdown == 0 && world.ActiveBombs < GameConstants.MAX_BOMBS)
            {
                world.Spawn(new PlayerBomb(new Vector2(Position.X + 10, Position.Y + 6)));
                world.ActiveBombs++;
                if (world.SoundEnabled)
                    world.Resources.Play(ResourceKey.SfxBomb, 1f);
                _bombCountdown = GameConstants.BOMB_COOLDOWN_FRAMES;
            }
        }

        _shipAnimation += 0.1f;
        if (_shipAnimation >= 4f)
            _shipAnimation = 0;

        _jetAnimation += 0.2f;
        if (_jetAnimation >= 3f)
            _jetAnimation = 0;

        _drawJet = world.Fuel > 0 || GodMode;
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
    {
        Color cycle = BoostedWeapons ? ColourCycleLocal() : Color.White;
        Texture2D? frame = resources.GetTexture(ResourceManager.PlayerFrame((int)_shipAnimation));
        if (frame is not null)
            spriteBatch.Draw(frame, Position, null, cycle, 0, Origin, 1, SpriteEffects.None, 0);

        if (_drawJet)
        {
            Texture2D? jet = resources.GetTexture(ResourceManager.PlayerJetFrame((int)_jetAnimation));
            if (jet is not null)
            {
                // Origin (33, 9) pins the jet sprite's point 33 px in at the ship's position, so
                // the jet extends to the left of the ship's centre.
                Vector2 jetOrigin = new(33, 9);
                Color jetCycle = BoostedEngines ? ColourCycleLocal() : Color.White;
                spriteBatch.Draw(jet, Position, null, jetCycle, 0, jetOrigin, 1, SpriteEffects.None, 0);
            }
        }
    }

    private static Color ColourCycleLocal()
    {
        _cycleT++;
        // Advances one colour every 4 calls and wraps from 8 back to 1.
        if (_cycleT >= 4f)
        {
            _cycleT = 0;
            _cycle++;
            if (_cycle > 8)
                _cycle = 1;
        }

        return _cycle switch
        {
            1 => Color.White,
            2 => Color.Yellow,
            3 => Color.Red,
            4 => Color.Blue,
            5 => Color.Fuchsia,
            6 => Color.Aqua,
            7 => Color.Green,
            _ => Color.Orange,
        };
    }
}

public sealed class PlayerBullet : Entity
{
    private readonly float _offsetY;

    public PlayerBullet(Vector2 position, float offsetY)
    {
        Position = position;
        _offsetY = offsetY;
        Width = 3;
        Height = 1;
        Origin = new Vector2(0, 2);
        Depth = GameConstants.DEPTH_INSTANCES;
    }

    public override void Update(GameWorld world)
    {
        // Moves 5 px per update faster than the scroll, plus its vertical drift; culling is
        // skipped while terrain is resetting, so bullets survive that step.
        Position.X += 5f + world.ScrollSpeed;
        Position.Y += _offsetY;
        if (world.TerrainResetting)
            return;
        if (!IsVisible(world.CameraX, world.CameraY, GameConstants.VISIBILITY_BORDER))
            Alive = false;
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
    {
        Texture2D? texture = resources.GetTexture(ResourceKey.Bullet);
        if (texture is null)
            return;
        spriteBatch.Draw(texture, Position, null, Color.White, 0, Origin, 1, SpriteEffects.None, 0);
    }
}

public sealed class PlayerBomb : Entity
{
    /// <summary>
    /// Starts at 5, but the clamp in Update cuts it to 4 on the first update; it then loses 0.2 per
    /// update down to 0.5, while vertical speed gains 0.1 per update up to 2, giving a
    /// forward-then-downward arc.
    /// </summary>
    private float _speedX = 5f;
    private float _speedY;
    private float _statusTimer = 20f;
    /// <summary>
    /// Drop lasts 20 updates, then Slowing lasts 15, then Falling stays for good.
    /// </summary>
    private BombStatus _status = BombStatus.Drop;
    private float _anim;

    public PlayerBomb(Vector2 position)
    {
        Position = position;
        Width = 8;
        Height = 8;
        Origin = new Vector2(4, 4);
        Depth = GameConstants.DEPTH_INSTANCES;
    }

    public override void Update(GameWorld world)
    {
        if (_status == BombStatus.Drop)
        {
            _statusTimer--;
            if (_statusTimer <= 0)
            {
                _status = BombStatus.Slowing;
                _statusTimer = 15f;
            }
        }
        else if (_status == BombStatus.Slowing)
        {
            _statusTimer--;
            if (_statusTimer <= 0)
                _status = BombStatus.Falling;
        }

        _speedX = Math.Clamp(_speedX - 0.2f, 0.5f, 4f);
        _speedY = Math.Clamp(_speedY + 0.1f, 0f, 2f);
        Position.X += _speedX + world.ScrollSpeed;
        Position.Y += _speedY;

        _anim += 0.2f;
        if (_anim >= 3f)
            _anim = 0;

        if (world.TerrainResetting)
            return;
        if (!IsVisible(world.CameraX, world.CameraY, GameConstants.VISIBILITY_BORDER))
        {
            Alive = false;
            // Leaving the screen frees a bomb slot just as exploding does; Math.Max keeps the
            // count from going negative.
            world.ActiveBombs = Math.Max(0, world.ActiveBombs - 1);
        }
    }

    public void Explode(GameWorld world)
    {
        if (!Alive)
            return;
        Alive = false;
        world.ActiveBombs = Math.Max(0, world.ActiveBombs - 1);
        world.SpawnExplosion(Position, null, 0.5f);
        if (world.SoundEnabled)
            world.Resources.Play(ResourceKey.SfxBombExplode, 1f);
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
    {
        Texture2D? texture = resources.GetTexture(ResourceManager.BombFrame((int)_anim));
        if (texture is null)
            return;
        spriteBatch.Draw(texture, Position, null, Color.White, 0, Origin, 1, SpriteEffects.None, 0);
    }
}
