/*
 * A short-lived effect entity that plays a six-frame explosion and can optionally show a score
 * string in cycling colours, centred on its position. Without text it dies as soon as the
 * animation ends; with text it lives for a fixed 60 updates instead, even after the animation has
 * stopped drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Enemies;

public sealed class Explosion : Entity
{
    private readonly string? _scoreText;
    private readonly float _animationSpeed;
    private float _animation;
    private float _textTimer;

    private float _textCycle;

    public Explosion(Vector2 position, string? scoreText = null, float animSpeed = 0.5f)
    {
        Position = position;
        _scoreText = scoreText;
        _animationSpeed = animSpeed;
        Width = 32;
        Height = 32;
        Origin = new Vector2(16, 16);
        Depth = GameConstants.DEPTH_EXPLOSION;
        // Text lifetime in updates; it stays 0 when there is no text, because the animation alone
        // decides removal then.
        _textTimer = string.IsNullOrEmpty(scoreText) ? 0 : 60;
    }

    public override void Update(GameWorld world)
    {
        // At the default speed of 0.5 the frame index goes 0, 0, 1, 1, … and reaches 6 after 12
        // updates.
        if (_animation < 6f)
            _animation += _animationSpeed;
        else if (string.IsNullOrEmpty(_scoreText))
            Alive = false;

        if (!string.IsNullOrEmpty(_scoreText))
        {
            _textTimer--;
            if (_textTimer <= 0)
                Alive = false;
        }
        // Advances one colour every 5 updates and wraps after 8, matching the eight cases of
        // CycleColour.
        _textCycle = (_textCycle + 0.2f) % 8;
    }

    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
    {
        if (_animation < 6f)
        {
            Texture2D? frame = resources.GetTexture(ResourceManager.ExplosionFrame((int)_animation));
            if (frame is not null)
                spriteBatch.Draw(frame, Position, null, Color.White, 0, Origin, 1, SpriteEffects.None, 0);
        }

        if (string.IsNullOrEmpty(_scoreText))
            return;

        var font = resources.GetFont(ResourceKey.ArcadeFont);
        if (font is null)
            return;
        Vector2 size = ArcadeText.Measure(font, _scoreText);
        ArcadeText.Draw(spriteBatch, font, _scoreText, Position - size / 2f, CycleColour((int)_textCycle));
    }

    private static Color CycleColour(int index) => index switch
    {
        0 => Color.White,
        1 => Color.Yellow,
        2 => Color.Red,
        3 => Color.Blue,
        4 => Color.Fuchsia,
        5 => Color.Aqua,
        6 => Color.Green,
        _ => Color.Orange,
    };
}
