/*
 * A UFO enemy that loops around a fixed centre, swinging 20 units horizontally along a sine and
 * vertically along a cosine at half that rate. It cycles through four animation frames.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;
namespace TerrainRaider.Enemies;
public sealed class Ufo : EnemyBase
{
    private Vector2 _centre;
    private readonly float _amplitudeY;
    private float _timer, _animation;
    public Ufo(Vector2 position, float amplitudeY = 50f)
    {
        // The amplitude is halved and then clamped: the default 50 gives 25, 300 gives 100, and 10
        // gives 20.
        Position = position; _centre = position; _amplitudeY = Math.Clamp(amplitudeY / 2f, 20f, 100f);
        Width = 16; Height = 12; Origin = new Vector2(8f, 6f); Depth = GameConstants.DEPTH_INSTANCES; ScoreValue = GameConstants.SCORE_UFO;
    }
    /// <summary>
    /// The centre has to move with the position, or the next Update would rebuild Position from the
    /// old centre.
    /// </summary>
    public override void ShiftX(float offset) { base.ShiftX(offset); _centre.X += offset; }
    public override void Update(GameWorld world)
    {
        base.Update(world);
        // The angle grows by 10 degrees per update, so one horizontal cycle takes 36 updates and
        // one vertical cycle takes 72.
        var angle = MathHelper.ToRadians(_timer * 10f);
        Position.X = _centre.X + 20f * MathF.Sin(angle);
        Position.Y = _centre.Y + _amplitudeY * MathF.Cos(angle / 2f);
        // Adding a quarter frame each update shows each of the four frames for four updates, so
        // the animation repeats every 16 updates.
        _timer++; _animation = (_animation + .25f) % 4;
    }
    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint) => DrawFrame(spriteBatch, resources, ResourceManager.UfoFrame((int)_animation), tint);
}
