/*
 * Holds the graphics objects and screen size shared across the game and fits the logical
 * resolution into the screen with a centred letterbox viewport and scale matrix. It keeps current
 * and previous keyboard and first-gamepad states so callers can detect presses. GetInputState must
 * run once per tick before any press query, since each query compares the two snapshots.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TerrainRaider;

public class GameContext
{
    private const float STICK_DEADZONE = 0.25f;

    public GraphicsDevice GraphicsDevice { get; init; }
    public SpriteBatch SpriteBatch { get; set; }
    public int ScreenWidth { get; set; }
    public int ScreenHeight { get; set; }
    public int AdjustedVirtualWidth { get; init; }
    public int AdjustedVirtualHeight { get; init; }
    public int LetterboxMargin { get; set; }
    public Matrix ScaleMatrix { get; private set; } = Matrix.Identity;

    private KeyboardState KeyboardState { get; set; }
    private KeyboardState PreviousKeyboardState { get; set; }
    private GamePadState GamePadState { get; set; }
    private GamePadState PreviousGamePadState { get; set; }

    public bool IsKeyPressed(Keys key)
    {
        // True only on the first tick the key is down; a held key yields false afterwards.
        return KeyboardState.IsKeyDown(key) && PreviousKeyboardState.IsKeyUp(key);
    }

    public bool IsKeyDown(Keys key)
    {
        return KeyboardState.IsKeyDown(key);
    }

    private bool IsButtonPressed(Buttons button)
    {
        return GamePadState.IsButtonDown(button) && PreviousGamePadState.IsButtonUp(button);
    }

    public bool IsMenuUpPressed()
    {
        // Arrow key, W, D-pad or either stick counts, each edge-triggered, so a held input fires
        // once.
        return IsKeyPressed(Keys.Up)
               || IsKeyPressed(Keys.W)
               || IsButtonPressed(Buttons.DPadUp)
               || IsStickAxisPressed(GamePadState.ThumbSticks.Left.Y, PreviousGamePadState.ThumbSticks.Left.Y, true)
               || IsStickAxisPressed(GamePadState.ThumbSticks.Right.Y, PreviousGamePadState.ThumbSticks.Right.Y, true);
    }

    public bool IsMenuDownPressed()
    {
        return IsKeyPressed(Keys.Down)
               || IsKeyPressed(Keys.S)
               || IsButtonPressed(Buttons.DPadDown)
               || IsStickAxisPressed(GamePadState.ThumbSticks.Left.Y, PreviousGamePadState.ThumbSticks.Left.Y, false)
               || IsStickAxisPressed(GamePadState.ThumbSticks.Right.Y, PreviousGamePadState.ThumbSticks.Right.Y, false);
    }

    /// <summary>
    /// A stick axis fires only on the tick it crosses out past the dead zone: Y going from 0.1 to
    /// 0.6 fires upward, while 0.6 to 0.7 does not.
    /// </summary>
    private static bool IsStickAxisPressed(float current, float previous, bool positive)
    {
        if (positive)
        {
            return current > STICK_DEADZONE && previous <= STICK_DEADZONE;
        }

        return current < -STICK_DEADZONE && previous >= -STICK_DEADZONE;
    }

    public void BindBackBufferWithLetterbox()
    {
        GraphicsDevice.SetRenderTarget(null);
        ApplyLetterboxViewport();
    }

    public void ApplyLetterboxViewport()
    {
        int screenWidth = System.Math.Max(1, ScreenWidth);
        int screenHeight = System.Math.Max(1, ScreenHeight);
        int margin = System.Math.Max(0, LetterboxMargin);
        int available = System.Math.Max(1, screenWidth - margin * 2);
        int availableH = System.Math.Max(1, screenHeight - margin * 2);
        int virtualW = AdjustedVirtualWidth;
        int virtualH = AdjustedVirtualHeight;
        // With a 1920x1080 screen, margin 0 and a 320x240 logical size, the scale is min(6, 4.5) =
        // 4.5, which gives a 1440x1080 render at offset (240, 0).
        float scale = System.Math.Min(available / (float)virtualW, availableH / (float)virtualH);
        int renderWidth = System.Math.Max(1, (int)System.Math.Round(virtualW * scale));
        int renderHeight = System.Math.Max(1, (int)System.Math.Round(virtualH * scale));
        int offsetX = (screenWidth - renderWidth) / 2;
        int offsetY = (screenHeight - renderHeight) / 2;

        GraphicsDevice.Viewport = new Viewport(offsetX, offsetY, renderWidth, renderHeight);
        // The scale is taken from the rounded render size rather than the raw factor, so the
        // matrix maps the logical area exactly onto the viewport.
        float scaleX = renderWidth / (float)virtualW;
        float scaleY = renderHeight / (float)virtualH;
        ScaleMatrix = Matrix.CreateScale(scaleX, scaleY, 1f);
    }

    public void GetInputState()
    {
        ApplyLetterboxViewport();
        Mouse.GetState();
        // States shift before new reads; on the first tick the previous states are defaults, so a
        // key already held counts as pressed.
        PreviousKeyboardState = KeyboardState;
        KeyboardState = Keyboard.GetState();
        PreviousGamePadState = GamePadState;
        GamePadState = GamePad.GetState(PlayerIndex.One);
    }
}
