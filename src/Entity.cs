/*
 * Base for world objects that keep a position, a size and an origin offset, from which Bounds
 * derives the box used for overlap tests and camera visibility. Subclasses override Update and
 * Draw, and can call CullIfLeftScreen on each update so they die once they have been seen and then
 * scroll past the left edge of the view.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider;

public abstract class Entity
{
    public Vector2 Position;
    protected int Width;
    protected int Height;
    public int Depth;
    public bool Alive = true;
    private bool _hasBeenOnScreen;
    protected Vector2 Origin;

    /// <summary>
    /// Origin is subtracted so Position is an anchor rather than the top-left corner: Position
    /// (100,50) with Origin (8,8) and size 16x16 gives a box at (92,42).
    /// </summary>
    public virtual Rectangle Bounds =>
        new ((int)(Position.X - Origin.X), (int)(Position.Y - Origin.Y), Width, Height);

    public virtual void ShiftX(float offset)
    {
        Position.X += offset;
    }

    public virtual void Update(GameWorld world)
    {
    }

    public virtual void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint)
    {
    }

    public bool Intersects(Entity other)
    {
        return Alive && other.Alive && Bounds.Intersects(other.Bounds);
    }

    public bool IsVisible(float camX, float camY, float border = GameConstants.VISIBILITY_BORDER)
    {
        Rectangle b = Bounds;
        return b.Right >= camX - border
               && b.Left <= camX + GameConstants.VIEW_WIDTH + border
               && b.Bottom >= camY - border
               && b.Top <= camY + GameConstants.VIEW_HEIGHT + border;
    }

    protected void CullIfLeftScreen(GameWorld world)
    {
        // Ignore during a terrain reset so off-screen pickups/fauna survive until
        // they become visible again.
        if (world.TerrainResetting)
        {
            return;
        }

        if (IsVisible(world.CameraX, world.CameraY, GameConstants.VISIBILITY_BORDER))
        {
            _hasBeenOnScreen = true;
            return;
        }

        // Only the left side culls: an entity never yet visible, or one lying beyond the right,
        // top or bottom, stays alive.
        if (_hasBeenOnScreen && Bounds.Right < world.CameraX - GameConstants.VISIBILITY_BORDER)
        {
            Alive = false;
        }
    }
}
