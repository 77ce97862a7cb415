using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace TerrainRaider;

/// <summary>
/// Arcade-style text: draws and measures a font at a fixed CHAR_SCALE,
/// snapping positions to whole pixels.
/// </summary>
public static class ArcadeText
{
    private const float CHAR_SCALE = GameConstants.FONT_SCALE;

    /// <summary>
    /// Scaled by the same CHAR_SCALE as Draw, so layout from Measure matches what is drawn.
    /// </summary>
    public static Vector2 Measure(SpriteFont font, string text)
    {
        return font.MeasureString(text) * CHAR_SCALE;
    }

    public static void Draw(
        SpriteBatch spriteBatch,
        SpriteFont font,
        string text,
        Vector2 position,
        Color color)
    {
        // Rounded in the batch's own coordinates, before its transform matrix is applied, so text
        // lands on whole virtual units.
        Vector2 snapped = new(MathF.Round(position.X), MathF.Round(position.Y));
        spriteBatch.DrawString(
            font,
            text,
            snapped,
            color,
            0f,
            Vector2.Zero,
            CHAR_SCALE,
            SpriteEffects.None,
            0f);
    }
}
