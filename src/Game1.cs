/*
 * Sets up a borderless full-screen window at the desktop resolution and builds the shared
 * GameContext and the GameWorld with its services. On each fixed tick it polls input, advances the
 * world and then draws it. Drawing goes through a letterboxed viewport over the logical
 * resolution. The world pass combines the world's camera matrix with the UI matrix, and the HUD
 * pass uses the UI matrix alone. Window size changes feed back into GameContext, so the viewport
 * and scale follow the real client area.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TerrainRaider.Audio;
using TerrainRaider.Data;
using TerrainRaider.Resources;

namespace TerrainRaider;

public class Game1 : Game
{
    private readonly GraphicsDeviceManager _graphics;
    private GameContext _gameContext;
    private ResourceManager _resources;
    private GameWorld _world;
    private bool _handlingClientSizeChanged;

    private static readonly Color LetterboxColor = Color.Black;

    public Game1()
    {
        _graphics = new GraphicsDeviceManager(this);
        Content.RootDirectory = "Content";
        IsMouseVisible = false;
        Window.Title = "Terrain Raider";
        IsFixedTimeStep = true;
        // Fixed timestep of ROOM_SPEED ticks per second, so one Update is one world step; a value
        // of 60 would give about 16.7 ms per tick.
        TargetElapsedTime = System.TimeSpan.FromSeconds(1.0 / GameConstants.ROOM_SPEED);
        _graphics.HardwareModeSwitch = false;
        _graphics.IsFullScreen = true;
    }

    protected override void Initialize()
    {
        // Max with 1 keeps sizes positive if the display mode reports zero.
        int screenWidth = System.Math.Max(GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width, 1);
        int screenHeight = System.Math.Max(GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height, 1);
        _gameContext = new GameContext
        {
            GraphicsDevice = GraphicsDevice,
            ScreenWidth = screenWidth,
            ScreenHeight = screenHeight,
            AdjustedVirtualWidth = GameConstants.LOGICAL_WIDTH,
            AdjustedVirtualHeight = GameConstants.LOGICAL_HEIGHT
        };

        // The context must exist first because syncing writes into it, and the handler is attached
        // only after the initial resize.
        ApplyBorderlessDisplaySize();
        Window.ClientSizeChanged += OnClientSizeChanged;
        _gameContext.ApplyLetterboxViewport();
        base.Initialize();
    }

    private void OnClientSizeChanged(object? sender, System.EventArgs e)
    {
        // Re-entry guard: a nested ClientSizeChanged during handling returns at once, and the
        // finally block clears the flag even if syncing throws.
        if (_handlingClientSizeChanged)
        {
            return;
        }

        _handlingClientSizeChanged = true;
        try
        {
            SyncScreenSizeFromWindow();
            _gameContext.ApplyLetterboxViewport();
        }
        finally
        {
            _handlingClientSizeChanged = false;
        }
    }

    private void ApplyBorderlessDisplaySize()
    {
        // Keep a single borderless-sized window and preferred back buffer.
        _graphics.HardwareModeSwitch = false;
        _graphics.IsFullScreen = true;
        _graphics.ApplyChanges();
        SyncScreenSizeFromWindow();
        int screenWidth = _gameContext.ScreenWidth;
        int screenHeight = _gameContext.ScreenHeight;
        PresentationParameters pp = GraphicsDevice.PresentationParameters;
        // A second ApplyChanges runs only when the back buffer still differs from the synced
        // window size, followed by a fresh sync.
        if (pp.BackBufferWidth != screenWidth || pp.BackBufferHeight != screenHeight)
        {
            _graphics.PreferredBackBufferWidth = screenWidth;
            _graphics.PreferredBackBufferHeight = screenHeight;
            _graphics.ApplyChanges();
            SyncScreenSizeFromWindow();
        }
    }

    private void SyncScreenSizeFromWindow()
    {
        Rectangle client = Window.ClientBounds;
        int width = client.Width;
        int height = client.Height;
        if (GraphicsDevice != null)
        {
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            // A non-positive client dimension falls back to the back-buffer size, and the final
            // Max with 1 keeps both at least 1.
            if (width <= 0)
            {
                width = pp.BackBufferWidth;
            }

            if (height <= 0)
            {
                height = pp.BackBufferHeight;
            }
        }

        _gameContext.ScreenWidth = System.Math.Max(1, width);
        _gameContext.ScreenHeight = System.Math.Max(1, height);
        _graphics.PreferredBackBufferWidth = _gameContext.ScreenWidth;
        _graphics.PreferredBackBufferHeight = _gameContext.ScreenHeight;
    }

    protected override void LoadContent()
    {
        _gameContext.SpriteBatch = new SpriteBatch(GraphicsDevice);
        _resources = new ResourceManager(Content);
        _resources.LoadAll(GraphicsDevice);
        bool cheatMode = false;
        // Any argument equal to CHEATMODE, ignoring case, turns cheat mode on; the executable path
        // returned first is compared too.
        foreach (string arg in System.Environment.GetCommandLineArgs())
        {
            if (string.Equals(arg, "CHEATMODE", System.StringComparison.OrdinalIgnoreCase))
            {
                cheatMode = true;
            }
        }

        var settings = new GameSettings();
        var highScores = new HighScoreTable();
        var demoRecorder = new DemoRecorder();
        var audioManager = new AudioManager(_resources);
        _world = new GameWorld(_gameContext, _resources, audioManager, highScores, settings, demoRecorder, cheatMode);
    }

    protected override void Update(GameTime gameTime)
    {
        // Input is captured before the world update so that press checks compare this tick with
        // the previous one.
        _gameContext.GetInputState();
        _world.Update();
        // Gamepad Back exits only from the title screen; in other modes the game exits only
        // through the world's ExitRequested flag.
        if (_world.ExitRequested
            || (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed
                && _world.Mode == GameMode.Title))
        {
            Exit();
        }

        base.Update(gameTime);
    }

    protected override void Draw(GameTime gameTime)
    {
        _gameContext.BindBackBufferWithLetterbox();
        GraphicsDevice.Clear(LetterboxColor);
        _gameContext.ApplyLetterboxViewport();
        SpriteBatch spriteBatch = _gameContext.SpriteBatch;
        Matrix scale = _gameContext.ScaleMatrix;
        // Content is scaled by CONTENT_SCALE first, then by the letterbox scale; the world pass
        // applies its camera transform before both.
        Matrix uiMatrix = Matrix.CreateScale(GameConstants.CONTENT_SCALE) * scale;

        // The world is drawn only in these modes; any other mode shows just the HUD over the
        // cleared letterbox colour.
        if (_world.Mode is GameMode.Title or GameMode.Demo or GameMode.Game or GameMode.Paused)
        {
            var cameraMatrix = _world.GetCameraMatrix() * uiMatrix;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, cameraMatrix);
            _world.DrawWorld(spriteBatch);
            spriteBatch.End();
        }

        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, uiMatrix);
        _world.DrawHud(spriteBatch);
        spriteBatch.End();
        base.Draw(gameTime);
    }
}
