/*
 * Turns the keyboard (read through GameContext) and the first gamepad into one set of controls on
 * each Poll call: two movement axes limited to -1, 0 or 1, held states for fire and bomb, and
 * one-frame "pressed" flags. Each pressed flag comes from comparing this poll's held state with
 * the one saved in the private _previous fields on the last call. Poll should therefore run once
 * per frame, because calling it twice in a frame would clear every pressed flag on the second
 * call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;

namespace TerrainRaider.Player;

public sealed class PlayerInput
{
    /// <summary>
    /// A stick must be pushed past this fraction of its range on an axis to count, so a stick held
    /// at 0.3 adds nothing.
    /// </summary>
    private const float STICK_DEADZONE = 0.35f;

    public int XAxis { get; private set; }
    public int YAxis { get; private set; }

    public bool FireDown { get; private set; }
    public bool BombDown { get; private set; }

    /// <summary>
    /// True only on the first poll where the button is held, and false while it stays held.
    /// </summary>
    public bool FirePressed { get; private set; }
    public bool BombPressed { get; private set; }

    public bool PausePressed { get; private set; }
    public bool SoundPressed { get; private set; }
    public bool CancelPressed { get; private set; }

    private bool _previousFire;
    private bool _previousBomb;
    private bool _previousPause;
    private bool _previousSound;
    private bool _previousCancel;

    public void Poll(GameContext context)
    {
        int x = 0;
        int y = 0;

        // Opposite inputs cancel out: holding A and Right gives -1 + 1 = 0.
        if (context.IsKeyDown(Keys.A) || context.IsKeyDown(Keys.Left))
        {
            x--;
        }

        if (context.IsKeyDown(Keys.D) || context.IsKeyDown(Keys.Right))
        {
            x++;
        }

        if (context.IsKeyDown(Keys.W) || context.IsKeyDown(Keys.Up))
        {
            y--;
        }

        if (context.IsKeyDown(Keys.S) || context.IsKeyDown(Keys.Down))
        {
            y++;
        }

        // Only the gamepad for player one is read.
        GamePadState gp = GamePad.GetState(PlayerIndex.One);

        // Both sticks steer the ship, adding to the keyboard count before the clamp.
        ApplyStick(gp.ThumbSticks.Left, ref x, ref y);
        ApplyStick(gp.ThumbSticks.Right, ref x, ref y);

        if (gp.DPad.Left == ButtonState.Pressed)
        {
            x--;
        }

        if (gp.DPad.Right == ButtonState.Pressed)
        {
            x++;
        }

        if (gp.DPad.Up == ButtonState.Pressed)
        {
            y--;
        }

        if (gp.DPad.Down == ButtonState.Pressed)
        {
            y++;
        }

        // Sources can stack, so left key, left stick and left D-pad give -3, which clamps to -1.
        XAxis = Math.Clamp(x, -1, 1);
        YAxis = Math.Clamp(y, -1, 1);

        FireDown = context.IsKeyDown(Keys.Space)
            || context.IsKeyDown(Keys.LeftControl)
            || context.IsKeyDown(Keys.RightControl)
            || gp.IsButtonDown(Buttons.A)
            || gp.IsButtonDown(Buttons.X)
            || gp.IsButtonDown(Buttons.RightShoulder);

        BombDown = context.IsKeyDown(Keys.Enter)
            || context.IsKeyDown(Keys.LeftAlt)
            || context.IsKeyDown(Keys.RightAlt)
            || gp.IsButtonDown(Buttons.B)
            || gp.IsButtonDown(Buttons.Y)
            || gp.IsButtonDown(Buttons.LeftShoulder);

        // Sound has no gamepad button.
        bool pauseDown = context.IsKeyDown(Keys.P) || gp.IsButtonDown(Buttons.Start);
        bool soundDown = context.IsKeyDown(Keys.M);
        bool cancelDown = context.IsKeyDown(Keys.Escape) || gp.IsButtonDown(Buttons.Back);

        FirePressed = FireDown && !_previousFire;
        BombPressed = BombDown && !_previousBomb;
        PausePressed = pauseDown && !_previousPause;
        SoundPressed = soundDown && !_previousSound;
        CancelPressed = cancelDown && !_previousCancel;

        // Saved only after the edge checks so the next poll compares against this frame.
        _previousFire = FireDown;
        _previousBomb = BombDown;
        _previousPause = pauseDown;
        _previousSound = soundDown;
        _previousCancel = cancelDown;
    }

    private static void ApplyStick(Vector2 stick, ref int x, ref int y)
    {
        if (stick.X < -STICK_DEADZONE)
        {
            x--;
        }

        if (stick.X > STICK_DEADZONE)
        {
            x++;
        }

        // Stick Y is positive when pushed up, while the axes treat up as -1, so the sign is
        // flipped here.
        if (stick.Y > STICK_DEADZONE)
        {
            y--;
        }

        if (stick.Y < -STICK_DEADZONE)
        {
            y++;
        }
    }
}
