/*
 * Runs a timed message through phases, one per Update call: it waits StartDelay steps, types Text1
 * at Text1Speed characters per step, optionally waits SpriteDelay with the sprite shown, types
 * Text2, holds for EndDelay, then reports Finished. GameWorld updates each message once per
 * gameplay step and drops it once Finished is set. Draw shows only the characters typed so far
 * and, when TextFlash is set, takes its colour from the world's shared colour cycle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.UI;

/// <summary>
/// Timed on-screen message: optional sprite, typewriter text, delays and flashing colour.
/// </summary>
public sealed class GameMessage
{
    public string Text1 = "", Text2 = "";
    public float Text1Speed = .3f, Text2Speed = .3f;
    public float Text1X, Text1Y, Text2X, Text2Y;
    private float _char1, _char2;
    public float StartDelay, EndDelay = 60, SpriteDelay;
    public bool TextFlash, CenterText1, CenterText2;
    public ResourceKey? Sprite;
    public float SpriteX, SpriteY;
    public bool Finished { get; private set; }
    private Phase _phase = Phase.WaitStart;
    private float _timer;

    /// <summary>
    /// Builds a centred, flashing one-line message that appears after 30 steps and holds for 60
    /// once typed.
    /// </summary>
    public static GameMessage Flash(string text, float y) => new()
    {
        Text1 = text, Text1Y = y, CenterText1 = true, TextFlash = true, StartDelay = 30, EndDelay = 60,
    };

    public void Update(GameWorld world)
    {
        switch (_phase)
        {
            case Phase.WaitStart:
                _timer += 1;
                if (_timer >= StartDelay) { _timer = 0; _phase = Phase.Type1; }
                break;
            case Phase.Type1:
                // Progress is fractional; e.g. at 0.3 per step a 10-character text is complete on
                // step 34, when the count reaches 10.2 and is clamped to 10.
                _char1 += Text1Speed;
                if (_char1 >= Text1.Length)
                {
                    _char1 = Text1.Length;
                    // A sprite inserts the sprite wait, and an empty Text2 skips straight to the
                    // hold.
                    _phase = Sprite is null ? (string.IsNullOrEmpty(Text2) ? Phase.Hold : Phase.Type2) : Phase.WaitSprite;
                    _timer = 0;
                }
                break;
            case Phase.WaitSprite:
                _timer += 1;
                if (_timer >= SpriteDelay) { _timer = 0; _phase = string.IsNullOrEmpty(Text2) ? Phase.Hold : Phase.Type2; }
                break;
            case Phase.Type2:
                _char2 += Text2Speed;
                if (_char2 >= Text2.Length) { _char2 = Text2.Length; _phase = Phase.Hold; _timer = 0; }
                break;
            case Phase.Hold:
                _timer += 1;
                // Done only sets Finished on the next update, so a message lasts one step beyond
                // its hold.
                if (_timer >= EndDelay) _phase = Phase.Done;
                break;
            case Phase.Done:
                Finished = true;
                break;
        }
    }

    public void Draw(SpriteBatch spriteBatch, ResourceManager resources, GameWorld world)
    {
        var font = resources.GetFont(ResourceKey.ArcadeFont);
        if (font is null) return;
        // Calling ColourCycle here advances the shared cycle on every draw of a flashing message.
        var colour = TextFlash ? world.ColourCycle() : Color.White;

        // Casting truncates the count, so a character appears only once a whole unit of progress
        // has built up.
        string shown1 = Text1[..Math.Min(Text1.Length, (int)_char1)];
        if (shown1.Length > 0)
        {
            // Centring measures the full text, not the shown part, so typed text grows from a
            // fixed left edge.
            float x = CenterText1 ? (GameConstants.VIEW_WIDTH - ArcadeText.Measure(font, Text1).X) / 2 : Text1X;
            ArcadeText.Draw(spriteBatch, font, shown1, new Vector2(x, Text1Y), colour);
        }

        // The sprite appears once Text1 is fully typed and stays for the rest of the message,
        // centred on SpriteX and SpriteY.
        if (Sprite is { } key && _phase is Phase.WaitSprite or Phase.Type2 or Phase.Hold)
        {
            var texture = resources.GetTexture(key);
            if (texture is not null)
                spriteBatch.Draw(texture, new Vector2(SpriteX, SpriteY), null, Color.White, 0,
                    new Vector2(texture.Width / 2f, texture.Height / 2f), 1f, SpriteEffects.None, 0);
        }

        string shown2 = Text2[..Math.Min(Text2.Length, (int)_char2)];
        if (shown2.Length > 0)
        {
            float x = CenterText2 ? (GameConstants.VIEW_WIDTH - ArcadeText.Measure(font, Text2).X) / 2 : Text2X;
            ArcadeText.Draw(spriteBatch, font, shown2, new Vector2(x, Text2Y), colour);
        }
    }

    private enum Phase { WaitStart, Type1, WaitSprite, Type2, Hold, Done }
}
