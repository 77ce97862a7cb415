/*
 * Draws and animates the layered background. Every 60 Update calls it steps layers 1 to 3 through
 * a seven-position visibility cycle. During demo or game play a scroll offset advances at 1.5
 * times the world scroll speed and wraps at the view width. Draw places every layer at the camera
 * position so it fills the view in world coordinates. Layer 4 is drawn twice, side by side, offset
 * by the scroll.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.World;

/// <summary>
/// Background layers 1-3 flash through a seven-step sequence every 60 steps;
/// during gameplay layer 4 scrolls and is drawn twice side by side.
/// </summary>
public sealed class StarfieldBackground
{
    private float _scrollX;
    private bool _visible1 = true, _visible2, _visible3;

    private float _animTimer;
    /// <summary>
    /// Runs 0 to 6, so a full flash cycle takes 7 × 60 = 420 steps.
    /// </summary>
    private int _backgroundCount;

    public void Reset()
    {
        _scrollX = 0;
        _animTimer = 0;
        _backgroundCount = 0;
        _visible1 = true;
        _visible2 = false;
        _visible3 = false;
    }

    public void Update(GameWorld world)
    {
        _animTimer += 1;
        if (_animTimer >= 60)
        {
            _animTimer = 0;
            AdvanceFlash();
        }

        // Scrolls only in demo/game, frozen once the player has died.
        if (world.Mode is GameMode.Demo or GameMode.Game && !world.PlayerDead)
        {
            // Uses the base scroll speed, so the player's engine boost does not speed up this
            // layer.
            _scrollX += world.ScrollSpeed * 1.5f;
            // Subtracting rather than zeroing keeps any overshoot, so the motion stays even across
            // the wrap.
            if (_scrollX >= GameConstants.VIEW_WIDTH) _scrollX -= GameConstants.VIEW_WIDTH;
        }
    }

    public void Draw(SpriteBatch spriteBatch, ResourceManager resources, GameWorld world)
    {
        int width = (int)GameConstants.VIEW_WIDTH;
        int height = (int)GameConstants.VIEW_HEIGHT;
        // Follows the camera so layers 1 to 3 always cover exactly the visible area.
        var rect = new Rectangle((int)world.CameraX, (int)world.CameraY, width, height);
        DrawLayer(spriteBatch, resources, ResourceKey.Background1, rect, _visible1);
        DrawLayer(spriteBatch, resources, ResourceKey.Background2, rect, _visible2);
        DrawLayer(spriteBatch, resources, ResourceKey.Background3, rect, _visible3);

        if (world.Mode is not (GameMode.Demo or GameMode.Game)) return;

        // Background 4 is drawn twice, offset by the scroll position.
        var backgroundFour = resources.GetTexture(ResourceKey.Background4);
        if (backgroundFour is not null)
        {
            // The first copy starts up to one view width left of the camera, and the second fills
            // the gap to its right, so the two together always cover the view.
            float x = world.CameraX - _scrollX;
            spriteBatch.Draw(backgroundFour, new Rectangle((int)x, (int)world.CameraY, width, height), Color.White);
            spriteBatch.Draw(backgroundFour, new Rectangle((int)(x + GameConstants.VIEW_WIDTH), (int)world.CameraY,
                width, height), Color.White);
        }
    }

    // Steps the visibility of layers 1-3 through the flash sequence.
    private void AdvanceFlash()
    {
        // Positions 1 to 6 set the layer combinations below, and 0 shows layer 1 alone.
        _backgroundCount += 1;
        if (_backgroundCount == 7) _backgroundCount = 0;
        switch (_backgroundCount)
        {
            case 1: _visible1 = false; _visible2 = false; _visible3 = true; break;
            case 2: _visible1 = false; _visible2 = true; _visible3 = true; break;
            case 3: _visible1 = false; _visible2 = true; _visible3 = false; break;
            case 4: _visible1 = true; _visible2 = true; _visible3 = false; break;
            case 5: case 6: _visible1 = true; _visible2 = false; _visible3 = true; break;
            default: _visible1 = true; _visible2 = false; _visible3 = false; break;
        }
    }

    private static void DrawLayer(SpriteBatch spriteBatch, ResourceManager resources, ResourceKey key,
        Rectangle dest, bool visible)
    {
        // Hidden layers and missing textures are both skipped without drawing.
        if (!visible) return;
        var texture = resources.GetTexture(key);
        if (texture is not null)
            spriteBatch.Draw(texture, dest, Color.White);
    }
}
