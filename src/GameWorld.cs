/*
 * Holds the whole game state and advances it one step per Update call. Each step polls input and
 * handles the global keys (cancel, sound toggle, cheat keys), then dispatches on Mode to the title
 * screen, the pause menu or gameplay. A gameplay step scrolls the camera and player and wraps
 * world coordinates back once the view anchor passes a trigger. It then updates the background,
 * the terrain and a snapshot of the entities, resolves collisions, prunes dead entities and
 * finished messages, and runs the zone and death timers. BeginGame resets per-game counters and
 * calls RestartRoom, which resets per-life state, rebuilds the terrain for the current zone and
 * spawns a new player. DrawWorld draws the background and depth-sorted entities in world
 * coordinates, and DrawHud draws the pause menu, title or messages plus the HUD.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TerrainRaider.Audio;
using TerrainRaider.Data;
using TerrainRaider.Enemies;
using TerrainRaider.Player;
using TerrainRaider.Resources;
using TerrainRaider.Terrain;
using TerrainRaider.UI;
using TerrainRaider.World;

namespace TerrainRaider;

/// <summary>The whole game state: runs, renders and owns the entities.</summary>
public sealed class GameWorld
{
    public GameContext Context { get; }
    public ResourceManager Resources { get; }
    public AudioManager Audio { get; }
    public HighScoreTable HighScores { get; }
    public GameSettings Settings { get; }
    public DemoRecorder Demo { get; }

    public GameMode Mode { get; set; } = GameMode.Title;
    public Zone Zone { get; set; } = Zone.Mountains;
    /// <summary>
    /// Gains the scroll amount every gameplay step and is moved back by WRAP_OFFSET together with
    /// ViewAnchorX, so the camera's distance from the world content is kept across a wrap.
    /// </summary>
    public float CameraX { get; private set; }
    public float CameraY { get; private set; }
    /// <summary>
    /// True for exactly one gameplay step after a wrap: ApplyWrap sets it and clears it again at
    /// the start of its next call.
    /// </summary>
    public bool TerrainResetting { get; private set; }

    public Color TerrainColour { get; set; } = Color.Red;
    /// <summary>
    /// Gets the same scroll and wrap shifts as CameraX and is reset to 200 when CameraX is reset to
    /// 0, so it stays 200 ahead of the camera; only this value is compared with WRAP_TRIGGER_X.
    /// </summary>
    private float ViewAnchorX { get; set; } = 200;
    public float ScrollSpeed { get; } = GameConstants.SCROLL_SPEED;
    /// <summary>
    /// Counts loops through the zone sequence; AdvanceZone increments it whenever the sequence
    /// comes back round to Mountains.
    /// </summary>
    public int Playthrough { get; private set; } = 1;
    public int Lives { get; private set; } = GameConstants.STARTING_LIVES;
    public int Score { get; set; }
    public int ScoreThisLife { get; private set; }
    public int HighScore { get; set; }
    /// <summary>
    /// Only BeginGame clears this, so a game awards at most one bonus life however high the score
    /// goes.
    /// </summary>
    private bool BonusLifeAwarded { get; set; }
    public int ActiveBombs { get; set; }
    public float Fuel { get; set; } = 100;
    public bool Flashing { get; private set; } = true;
    public bool PlayerDead { get; set; }
    public bool ZonesCleared { get; set; }
    public bool ZoneFinish { get; set; }
    public bool GodMode { get; private set; }
    public bool DebugMode { get; private set; }
    private bool CheatMode { get; }
    public bool SoundEnabled { get; set; }
    public bool StartDemo { get; set; }
    public int GameStep { get; private set; }
    public bool ExitRequested { get; set; }

    private float FlashTimer { get; set; }
    public float ZoneCountdown { get; set; }
    public float ZoneFinishTimer { get; set; }
    /// <summary>
    /// -1 means no death countdown is running; UpdateGameplay loads 300 on the first step it sees
    /// PlayerDead.
    /// </summary>
    private float PlayerDeadTimer { get; set; } = -1;
    /// <summary>
    /// Starts true and is true afterwards only while RestartRoom's SetZone call runs.
    /// </summary>
    public bool RestartingZone { get; private set; } = true;
    private Random Rng { get; set; } = new Random(GameConstants.RNG_BASE_SEED);

    public readonly List<Entity> Entities = [];
    private readonly List<GameMessage> _messages = [];
    private readonly TerrainGenerator _terrain = new();
    private readonly StarfieldBackground _background = new();
    public readonly TitleScreen Title = new();
    private readonly PauseMenu _pause = new();
    private readonly Hud _hud = new();
    public PlayerShip? Player { get; private set; }
    public PlayerInput Input { get; } = new();
    private int _colourCycleIndex = 1;
    private float _colourCycleTimer;

    public GameWorld(GameContext context, ResourceManager resources, AudioManager audio, HighScoreTable highScores,
        GameSettings settings, DemoRecorder demo, bool cheatMode)
    {
        Context = context;
        Resources = resources;
        Audio = audio;
        HighScores = highScores;
        Settings = settings;
        Demo = demo;
        CheatMode = cheatMode;
        // The session high score starts from the first entry of the table's Ranks.
        HighScore = highScores.Ranks[0];
        SoundEnabled = false;
        Mode = GameMode.Title;
        Title.Begin(this);
    }

    /// <summary>Returns a random number from 0 to <paramref name="maxInclusive"/> inclusive.</summary>
    public int Random(int maxInclusive) => maxInclusive > 0 ? Rng.Next(maxInclusive + 1) : 0;

    /// <summary>
    /// NextDouble is below 1, so the result reaches min but not max; e.g. (2, 4) with a draw of 0.5
    /// gives 3.
    /// </summary>
    public float RandomRange(float min, float max) => min + (float)Rng.NextDouble() * (max - min);

    public void AddScore(int amount)
    {
        // Score only counts in Game mode, so demo playback and the title screen never change Score
        // or HighScore.
        if (Mode != GameMode.Game) return;
        Score += amount;
        ScoreThisLife += amount;
        if (Score > HighScore) HighScore = Score;
    }

    /// <summary>Reseeds the random generator for the given playthrough.</summary>
    public void SetRandomSeed(int playthrough)
    {
        // The seed for a playthrough is the playthrough-th value drawn from a generator seeded
        // with the base seed, so the same playthrough number always gives the same sequence; e.g.
        // playthrough 2 uses the second draw. A playthrough of 0 or less keeps the base seed.
        var r = new Random(GameConstants.RNG_BASE_SEED);
        int seed = GameConstants.RNG_BASE_SEED;
        for (int i = 0; i < playthrough; i++) seed = r.Next(100000);
        Rng = new Random(seed);
    }

    /// <summary>Advances the colour cycle by one step and returns the current colour.</summary>
    public Color ColourCycle()
    {
        // The index moves on every 4th call and runs 1 to 8 before wrapping to 1. Every caller
        // advances the same counter, so two flashing messages drawn in one frame make it cycle
        // twice as fast.
        _colourCycleTimer += 1;
        if (_colourCycleTimer >= 4)
        {
            _colourCycleTimer = 0;
            if (++_colourCycleIndex > 8) _colourCycleIndex = 1;
        }
        return ColourFromCycle(_colourCycleIndex);
    }

    /// <summary>
    /// Maps by upper bound, so fractional inputs fall into the next band; e.g. 2.5 gives Red.
    /// Anything above 8 gives White.
    /// </summary>
    public static Color ColourFromCycle(float cycleNo) => cycleNo switch
    {
        <= 1 => Color.White,
        <= 2 => Color.Yellow,
        <= 3 => Color.Red,
        <= 4 => Color.Blue,
        <= 5 => Color.Fuchsia,
        <= 6 => Color.Aqua,
        <= 7 => Color.Green,
        <= 8 => Color.Orange,
        _ => Color.White,
    };

    /// <summary>
    /// Entities added while UpdateGameplay iterates its snapshot are not in that snapshot, so they
    /// first update on the following step.
    /// </summary>
    public void Spawn(Entity entity) => Entities.Add(entity);
    public void SpawnExplosion(Vector2 position, string? scoreText = null, float animSpeed = .5f) =>
        Spawn(new Explosion(position, scoreText, animSpeed));

    public void SpawnMessage(GameMessage message) => _messages.Add(message);

    /// <summary>
    /// Resets everything a new game needs, then builds the first room. A demo runs in Demo mode,
    /// which earns no score.
    /// </summary>
    private void BeginGame(bool demo)
    {
        Mode = demo ? GameMode.Demo : GameMode.Game;
        Playthrough = 1;
        Lives = GameConstants.STARTING_LIVES;
        BonusLifeAwarded = false;
        Score = 0;
        ScoreThisLife = 0;
        GameStep = 0;
        Zone = Zone.Mountains;
        CameraX = 0;
        CameraY = 0;
        ViewAnchorX = 200;
        _terrain.ResetCursors(0, 0);
        RestartRoom();
    }

    /// <summary>
    /// Resets per-life state and rebuilds the current zone. Death, F10 and BeginGame all use it, so
    /// the zone is kept but the room starts over.
    /// </summary>
    private void RestartRoom()
    {
        Entities.Clear();
        _messages.Clear();
        ActiveBombs = 0;
        PlayerDead = false;
        PlayerDeadTimer = -1;
        ZonesCleared = false;
        ZoneFinish = false;
        Fuel = 100;
        ScoreThisLife = 0;
        // In Demo mode the step counter is not reset here, so a demo room restart keeps counting
        // from BeginGame's zero.
        if (Mode == GameMode.Game) GameStep = 0;
        CameraX = 0;
        CameraY = 0;
        ViewAnchorX = 200;
        _background.Reset();
        _terrain.OnRoomStart(this);
        // The flag is raised only around this SetZone call with reset true, unlike AdvanceZone's
        // call with reset false.
        RestartingZone = true;
        _terrain.SetZone(this, Zone, reset: true);
        RestartingZone = false;

        // The camera was just zeroed, so the ship starts at world position (75, 16).
        var start = new Vector2(CameraX + PlayerStartX, CameraY + PlayerStartY);
        // The ship takes the current god-mode cheat state, so the cheat survives a death.
        Player = new PlayerShip(start, GodMode);
        Spawn(Player);

        // Recording starts only for a real game in the first zone, so restarting in a later zone
        // does not begin a new recording. Playback begins on every demo room start.
        if (Mode == GameMode.Game && Zone == Zone.Mountains) Demo.BeginRecording();
        else if (Mode == GameMode.Demo) Demo.BeginPlayback();

        // Live sound is on only in a real game with the setting enabled, so demos always run
        // silent.
        SoundEnabled = Mode == GameMode.Game && Settings.SoundEnabled;
        Audio.OnModeChanged(this);
    }

    public float PlayerStartX { get; } = 75;
    public float PlayerStartY { get; } = 16;

    // -------------------------------------------------------------------------
    // Update
    // -------------------------------------------------------------------------

    public void Update()
    {
        // Input is polled before anything else so every later check this step sees the same key
        // state.
        Input.Poll(Context);

        // Main menu colour flash (30 steps on / 30 steps off).
        FlashTimer += 1;
        if (FlashTimer >= 30) { FlashTimer = 0; Flashing = !Flashing; }

        // Outside the pause menu, cancel requests exit and ends the step at once. While paused,
        // the press is left for the pause menu.
        if (Input.CancelPressed && Mode != GameMode.Paused)
        {
            ExitRequested = true;
            return;
        }

        if (Input.SoundPressed)
        {
            // The toggle is saved immediately. The live SoundEnabled flag follows it only in Game
            // mode, keeping demos and the title silent.
            Settings.SoundEnabled = !Settings.SoundEnabled;
            Settings.Save();
            if (Mode == GameMode.Game) SoundEnabled = Settings.SoundEnabled;
            if (Settings.SoundEnabled)
                Resources.Play(ResourceKey.SfxSoundOn);
            else
                Audio.StopAll();
        }

        // Cheat keys are read only when the world was built with cheatMode.
        if (CheatMode)
        {
            if (Context.IsKeyPressed(Keys.B)) DebugMode = !DebugMode;
            if (Context.IsKeyPressed(Keys.G))
            {
                GodMode = !GodMode;
                // Only a live ship is updated here; a ship created later takes the flag from
                // RestartRoom.
                if (Player is { Alive: true }) Player.GodMode = GodMode;
            }
            if (Context.IsKeyPressed(Keys.F10) && Mode is GameMode.Demo or GameMode.Game) RestartRoom();
        }

        switch (Mode)
        {
            case GameMode.Title:
                _background.Update(this);
                Title.Update(this);
                // StartDemo is cleared before BeginGame so it starts one demo only. If fire is
                // pressed on the same step, the demo still wins because the flag decides the mode.
                if (Input.FirePressed || Input.BombPressed || StartDemo)
                {
                    bool demo = StartDemo;
                    StartDemo = false;
                    BeginGame(demo);
                }
                break;
            case GameMode.Paused:
                _pause.Update(this);
                break;
            // In a demo, fire or bomb starts a real game instead. This guarded case must stay
            // above the plain Demo case, which would otherwise match first.
            case GameMode.Demo when Input.FirePressed || Input.BombPressed:
                BeginGame(false);
                break;
            case GameMode.Demo:
            case GameMode.Game:
                UpdateGameplay();
                break;
            // ReturnToTitleFromPause sets this mode, and it lasts a single Update before the title
            // screen takes over with sound stopped.
            case GameMode.QuitToTitle:
                Mode = GameMode.Title;
                Title.Begin(this);
                SoundEnabled = false;
                Audio.StopAll();
                break;
        }
    }

    private void UpdateGameplay()
    {
        // Pausing is allowed only in a real game. It returns before GameStep is incremented, so
        // the paused step does not count.
        if (Input.PausePressed && Mode == GameMode.Game)
        {
            Mode = GameMode.Paused;
            _pause.Open();
            return;
        }

        // The order matters: scroll and wrap move the world first, terrain and entities then
        // update in the new coordinates, and collisions are tested on the updated positions.
        GameStep++;
        ApplyScroll();
        ApplyWrap();
        _background.Update(this);
        _terrain.Update(this);

        if (!BonusLifeAwarded && Score >= GameConstants.BONUS_LIFE_SCORE)
        {
            BonusLifeAwarded = true;
            Lives++;
            SpawnMessage(GameMessage.Flash("BONUS LIFE AWARDED!", 90));
        }

        // Update entities; iterate over a snapshot since updates spawn new entities.
        foreach (var entity in Entities.ToArray())
            if (entity.Alive) entity.Update(this);

        // Collisions run after all updates, and the prune right after removes anything they killed
        // in the same step.
        ResolveCollisions();
        Entities.RemoveAll(e => !e.Alive);

        // Walks backwards so RemoveAt does not skip the message that slides into the removed slot.
        for (int i = _messages.Count - 1; i >= 0; i--)
        {
            _messages[i].Update(this);
            if (_messages[i].Finished) _messages.RemoveAt(i);
        }

        // Zone countdown, one tick every 60 steps in demo and game.
        if (!ZoneFinish && Zone != Zone.CityTarget && !PlayerDead && Mode is GameMode.Demo or GameMode.Game)
        {
            // Counts steps, and every ROOM_SPEED steps one unit of ZoneCountdown is spent; e.g. a
            // countdown of 3 sets ZoneFinish after 3 × ROOM_SPEED steps. A countdown already at 0
            // is never decremented and does not set ZoneFinish.
            ZoneFinishTimer += 1;
            if (ZoneFinishTimer >= GameConstants.ROOM_SPEED)
            {
                ZoneFinishTimer = 0;
                if (ZoneCountdown > 0)
                {
                    ZoneCountdown -= 1;
                    if (ZoneCountdown <= 0) ZoneFinish = true;
                }
            }
        }

        // The terrain decides when a zone change is ready; the ZoneFinish flag set above is reset
        // again in AdvanceZone.
        if (_terrain.ZoneTransitionReady) AdvanceZone();

        if (PlayerDead)
        {
            // After a death the game waits 300 gameplay steps before spending a life; the timer is
            // reloaded on the first dead step because HandlePlayerDead and RestartRoom set it back
            // to -1.
            if (PlayerDeadTimer < 0) PlayerDeadTimer = 300;
            PlayerDeadTimer -= 1;
            if (PlayerDeadTimer <= 0) HandlePlayerDead();
        }

        Audio.Update(this);
    }

    /// <summary>
    /// Moves the anchor, the camera and a live player by the same amount, so the ship keeps its
    /// screen position. Boosted engines scroll at 1.5 times the base speed, and scrolling stops
    /// once the player is dead.
    /// </summary>
    private void ApplyScroll()
    {
        if (PlayerDead) return;
        float speed = ScrollSpeed;
        if (Player is { Alive: true, BoostedEngines: true }) speed *= 1.5f;

        ViewAnchorX += speed;
        CameraX += speed;
        if (Player is { Alive: true }) Player.Position.X += speed;
    }

    /// <summary>
    /// When the anchor passes WRAP_TRIGGER_X, the anchor, camera, terrain and every entity shift
    /// left by WRAP_OFFSET together. Relative positions stay unchanged while the coordinates are
    /// pulled back.
    /// </summary>
    private void ApplyWrap()
    {
        if (TerrainResetting) TerrainResetting = false;
        if (ViewAnchorX <= GameConstants.WRAP_TRIGGER_X) return;

        TerrainResetting = true;
        int shift = -GameConstants.WRAP_OFFSET;
        ViewAnchorX += shift;
        CameraX += shift;
        _terrain.ShiftX(shift);
        foreach (var entity in Entities) entity.ShiftX(shift);
    }

    /// <summary>
    /// Works on one snapshot for all three passes. Entities killed in an earlier pass are skipped
    /// through their Alive flag, not by rebuilding the list.
    /// </summary>
    private void ResolveCollisions()
    {
        if (Player is not { Alive: true } || PlayerDead) return;
        var entities = Entities.ToArray();

        // Player vs terrain/enemies/meteors.
        foreach (var entity in entities)
        {
            if (!entity.Alive || entity == Player) continue;
            // Tiles are checked with their own CollidesWith test, and god mode skips both terrain
            // and enemy deaths. Returning after Kill leaves bullets and bombs untested for this
            // step.
            if (entity is TerrainTile tile && !Player.GodMode && tile.CollidesWith(Player))
            {
                Player.Kill(this);
                return;
            }
            if (entity is EnemyBase enemy && !Player.GodMode && Player.Intersects(enemy))
            {
                // Touching a Parachute grants the weapons boost and removes it, rather than
                // killing the player.
                if (enemy is Parachute) { Player.ActivateWeaponsBoost(); enemy.Alive = false; }
                else { Player.Kill(this); return; }
            }
        }

        // Bullets vs everything relevant.
        foreach (var entity in entities)
        {
            // Each bullet stops at the first thing it hits. Terrain needs the tile's finer
            // CollidesWith test on top of the bounding Intersects, while meteors absorb bullets
            // without being hit.
            if (entity is not PlayerBullet bullet || !entity.Alive) continue;
            foreach (var other in entities)
            {
                if (!other.Alive || other == bullet || !bullet.Intersects(other)) continue;
                if (other is TerrainTile tile)
                {
                    if (tile.CollidesWith(bullet)) { bullet.Alive = false; break; }
                }
                else if (other is Meteor)
                {
                    bullet.Alive = false;
                    break;
                }
                else if (other is EnemyBase enemy)
                {
                    enemy.HitByProjectile(this, fromBomb: false);
                    bullet.Alive = false;
                    break;
                }
            }
        }

        // Bombs vs everything relevant (can destroy meteors).
        foreach (var entity in entities)
        {
            if (entity is not PlayerBomb bomb || !entity.Alive) continue;
            foreach (var other in entities)
            {
                if (!other.Alive || other == bomb || !bomb.Intersects(other)) continue;
                // Meteors are checked before terrain, so a bomb touching both explodes on the
                // meteor. Enemies take a bomb hit, which HitByProjectile sees through fromBomb.
                if (other is Meteor) { bomb.Explode(this); break; }
                if (other is TerrainTile tile)
                {
                    if (tile.CollidesWith(bomb)) { bomb.Explode(this); break; }
                }
                else if (other is EnemyBase enemy)
                {
                    enemy.HitByProjectile(this, fromBomb: true);
                    bomb.Explode(this);
                    break;
                }
            }
        }
    }

    private void AdvanceZone()
    {
        // Clearing ZoneFinish and its timer here keeps the countdown from ending the new zone
        // immediately.
        ZoneFinish = false;
        ZoneFinishTimer = 0;
        Resources.Play(ResourceKey.SfxNewZone);
        // Steps through the fixed zone order. Cleared, and anything else not listed, falls to
        // Mountains, which starts the next playthrough.
        Zone = Zone switch
        {
            Zone.Mountains => Zone.Caves,
            Zone.Caves => Zone.Meteors,
            Zone.Meteors => Zone.CityWall,
            Zone.CityWall => Zone.CityInterior,
            Zone.CityInterior => Zone.CityTarget,
            Zone.CityTarget => Zone.Cleared,
            _ => Zone.Mountains,
        };
        if (Zone == Zone.Mountains) Playthrough++;
        _terrain.SetZone(this, Zone, reset: false);
        Audio.PlayZoneMusic(this);
    }

    private void HandlePlayerDead()
    {
        // Each death stops the demo recorder and costs a life. At zero lives the high score is
        // settled and play returns to the title; otherwise the same zone restarts.
        PlayerDeadTimer = -1;
        Demo.StopRecording(this);
        Lives--;
        if (Lives <= 0)
        {
            HighScore = Math.Max(HighScore, Score);
            Mode = GameMode.Title;
            Title.Begin(this);
            SoundEnabled = false;
            Audio.StopAll();
            return;
        }
        RestartRoom();
    }

    public void ReturnToTitleFromPause()
    {
        // Only marks the change; the next Update handles QuitToTitle and returns to the title
        // screen.
        Mode = GameMode.QuitToTitle;
        Score = 0;
        Fuel = 100;
    }

    public void ResumeFromPause() => Mode = GameMode.Game;

    // -------------------------------------------------------------------------
    // Draw
    // -------------------------------------------------------------------------

    public Matrix GetCameraMatrix() => Matrix.CreateTranslation(-CameraX, -CameraY, 0);

    /// <summary>
    /// On the title screen only the background is drawn.
    /// </summary>
    public void DrawWorld(SpriteBatch spriteBatch)
    {
        _background.Draw(spriteBatch, Resources, this);
        if (Mode == GameMode.Title) return;

        // Entities and terrain share the same world space and camera; draw them in one
        // pass sorted by depth.
        var order = new List<Entity>(Entities);
        // Sorts a copy so the live list keeps its order. List.Sort is not stable, so entities of
        // equal Depth may swap draw order between frames.
        order.Sort((a, b) => a.Depth.CompareTo(b.Depth));
        foreach (var entity in order)
        {
            if (!entity.Alive) continue;
            // Tiles get the world for their drawing, while other entities are drawn with a plain
            // white tint.
            if (entity is TerrainTile tile) tile.Draw(spriteBatch, Resources, this);
            else entity.Draw(spriteBatch, Resources, Color.White);
        }
    }

    public void DrawHud(SpriteBatch spriteBatch)
    {
        // The pause menu replaces messages and the HUD entirely; the title screen draws its own
        // screen plus the HUD.
        if (Mode == GameMode.Paused) { _pause.Draw(spriteBatch, Resources, this); return; }
        if (Mode == GameMode.Title) { Title.Draw(spriteBatch, Resources, this); _hud.Draw(spriteBatch, Resources, this); return; }

        foreach (var msg in _messages) msg.Draw(spriteBatch, Resources, this);
        _hud.Draw(spriteBatch, Resources, this);
    }
}
