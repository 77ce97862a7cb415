/*
 * Represents one square terrain cell that both blocks movement and paints scenery. The constructor
 * sorts the kind into floor, ceiling or neither, picks a draw depth, and builds a collision
 * fixture in tile-local pixels that is either an axis-aligned box or a right triangle.
 * CollidesWith first rejects on the whole tile square, then tests the fixture against the other
 * entity's Bounds. Drawing sends building kinds to DrawBuilding and all others to a face plus a
 * tinted overhang. Both paths fill the column below a floor or above a ceiling with repeated
 * background tiles out to the visible edge.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TerrainRaider.Resources;

namespace TerrainRaider.Terrain;

public sealed class TerrainTile : Entity
{
    /// <summary>
    /// Tint for the overhang frame and the earth fill; it is white when the constructor gets no
    /// colour, which leaves those textures untinted.
    /// </summary>
    private readonly Color _terrainColour;
    /// <summary>
    /// Fixture vertices relative to Position for sloped and spike kinds, and null for every
    /// box-shaped kind; whether it is set decides which test CollidesWith uses.
    /// </summary>
    private readonly Vector2[]? _triangle;
    /// <summary>
    /// Local collision box, read only when _triangle is null; for triangle kinds it is the default
    /// empty rectangle.
    /// </summary>
    private readonly Rectangle _localBox;

    private TerrainKind Kind { get; }
    private bool IsCeiling { get; }
    private bool IsFloor { get; }
    /// <summary>
    /// Selects the building artwork in DrawBuilding; 1 and 4 have their own frames, and every other
    /// value, including the default 0, shares one style.
    /// </summary>
    private int BuildingType { get; }

    /// <summary>
    /// Whole-tile square used as the cheap first rejection in CollidesWith; Position is truncated
    /// toward zero to integers.
    /// </summary>
    public override Rectangle Bounds => new((int)Position.X, (int)Position.Y, GameConstants.TILE_SIZE, GameConstants.TILE_SIZE);

    public TerrainTile(Vector2 position, TerrainKind kind, int buildingType = 0, Color? terrainColour = null)
    {
        Position = position;
        Kind = kind;
        BuildingType = buildingType;
        _terrainColour = terrainColour ?? Color.White;
        // Wall kinds match neither set, so they get no earth fill when drawn.
        IsCeiling = kind is TerrainKind.Ceiling or TerrainKind.CeilingUp1 or TerrainKind.CeilingUp2 or TerrainKind.CeilingUpSpike or
            TerrainKind.CeilingDown1 or TerrainKind.CeilingDown2 or TerrainKind.CeilingDownSpike ||
            kind == TerrainKind.BuildingCeiling;
        IsFloor = kind is TerrainKind.Floor or TerrainKind.FloorUp1 or TerrainKind.FloorUp2 or TerrainKind.FloorUpSpike or
            TerrainKind.FloorDown1 or TerrainKind.FloorDown2 or TerrainKind.FloorDownSpike ||
            kind == TerrainKind.BuildingFloor;
        Width = GameConstants.TILE_SIZE;
        Height = GameConstants.TILE_SIZE;
        // All three building kinds, BuildingMid included, share a separate depth from natural
        // terrain.
        Depth = (kind == TerrainKind.BuildingFloor || kind == TerrainKind.BuildingCeiling ||
                 kind == TerrainKind.BuildingMid)
            ? GameConstants.DEPTH_TERRAIN_CITY
            : GameConstants.DEPTH_TERRAIN;

        (Rectangle box, Vector2[]? tri) = CreateFixture(kind);
        _localBox = box;
        _triangle = tri;
    }

    public bool CollidesWith(Entity other)
    {
        // A dead tile, or a dead other entity, never collides.
        if (!Alive || !other.Alive)
            return false;

        // Coarse rejection against the full tile square, so the exact fixture test only runs for
        // entities that overlap the tile.
        Rectangle otherBox = other.Bounds;
        if (!Bounds.Intersects(otherBox))
            return false;

        if (_triangle is not null)
            return TriangleIntersectsRect(WorldTriangle(), otherBox);

        // Box kinds offset the local box by Position; a Floor tile at (32, 48) checks a strip at
        // (32, 62) that is 16 wide and 2 high.
        var box = new Rectangle((int)(Position.X + _localBox.X), (int)(Position.Y + _localBox.Y),
            _localBox.Width, _localBox.Height);
        return box.Intersects(otherBox);
    }

    /// <summary>
    /// The per-frame update does nothing but pass the world to CullIfLeftScreen.
    /// </summary>
    public override void Update(GameWorld world) => CullIfLeftScreen(world);

    /// <summary>
    /// On this scene-wide path the tint argument is ignored and the camera is taken as 0, so the
    /// fill loops are bounded as if the view started at y 0.
    /// </summary>
    public override void Draw(SpriteBatch spriteBatch, ResourceManager resources, Color tint) =>
        Draw(spriteBatch, resources, 0f);

    public void Draw(SpriteBatch spriteBatch, ResourceManager resources, GameWorld world) =>
        Draw(spriteBatch, resources, world.CameraY);

    /// <summary>
    /// Paints the face frame untinted, then the overhang tinted with _terrainColour, then the earth
    /// column; cameraY only bounds how far the column runs.
    /// </summary>
    private void Draw(SpriteBatch spriteBatch, ResourceManager resources, float cameraY)
    {
        // BuildingMid tiles draw nothing, yet CreateFixture still gives them a full 16-pixel
        // collision box.
        if (Kind == TerrainKind.BuildingMid)
            return;

        if (Kind is TerrainKind.BuildingFloor or TerrainKind.BuildingCeiling)
        {
            DrawBuilding(spriteBatch, resources, cameraY);
            return;
        }

        (ResourceKey face, ResourceKey overhang) = TerrainFrames(Kind);
        DrawTexture(spriteBatch, resources.GetTexture(face), Color.White, Position);
        DrawTexture(spriteBatch, resources.GetTexture(overhang), _terrainColour, Position);

        // Without the earth texture the face and overhang are still drawn, and only the fill is
        // skipped.
        Texture2D? earth = resources.GetTexture(ResourceKey.BkEarth);
        if (earth is null)
            return;

        if (IsFloor)
        {
            // Floor fill starts one tile below and stops before the band above the view's bottom
            // edge; with 16-pixel tiles and a limit 50 pixels below the tile's top, copies land at
            // +16, +32 and +48.
            float limit = cameraY + GameConstants.VIEW_HEIGHT - GameConstants.HUD_BAND;
            for (float y = Position.Y + GameConstants.TILE_SIZE; y < limit; y += GameConstants.TILE_SIZE)
                DrawTexture(spriteBatch, earth, _terrainColour, new Vector2(Position.X, y));
        }
        else if (IsCeiling)
        {
            // Ceiling fill mirrors the floor loop, stepping upward until it reaches the band below
            // the camera's top edge.
            float limit = cameraY + GameConstants.HUD_BAND;
            for (float y = Position.Y - GameConstants.TILE_SIZE; y > limit; y -= GameConstants.TILE_SIZE)
                DrawTexture(spriteBatch, earth, _terrainColour, new Vector2(Position.X, y));
        }
    }

    /// <summary>
    /// Called only after CollidesWith has checked _triangle for null; it builds a fresh world-space
    /// array on each call.
    /// </summary>
    private Vector2[] WorldTriangle() =>
    [
        Position + _triangle![0],
        Position + _triangle![1],
        Position + _triangle![2]
    ];

    private void DrawBuilding(SpriteBatch spriteBatch, ResourceManager resources, float cameraY)
    {
        // Maps BuildingType to an offset from TerrainBuildingFloor0, which relies on the three
        // floor keys being consecutive in ResourceKey.
        int style = BuildingType switch
        {
            1 => 0,
            4 => 2,
            _ => 1
        };

        // Ceilings have only two frames, chosen by whether BuildingType is 4.
        ResourceKey frameKey = Kind == TerrainKind.BuildingCeiling
            ? (BuildingType == 4 ? ResourceKey.TerrainBuildingCeiling1 : ResourceKey.TerrainBuildingCeiling0)
            : ResourceKey.TerrainBuildingFloor0 + style;

        DrawTexture(spriteBatch, resources.GetTexture(frameKey), Color.White, Position);

        ResourceKey backKey = BuildingType switch
        {
            1 => ResourceKey.BkBuilding1,
            4 => ResourceKey.BkBuilding3,
            _ => ResourceKey.BkBuilding2
        };

        // Building columns use a building backdrop drawn in white, rather than earth tinted with
        // _terrainColour.
        Texture2D? back = resources.GetTexture(backKey);
        if (back is null)
            return;

        // Kind can only be BuildingFloor or BuildingCeiling here, so the else branch is the
        // ceiling column extending upward.
        if (Kind == TerrainKind.BuildingFloor)
        {
            float limit = cameraY + GameConstants.VIEW_HEIGHT - GameConstants.HUD_BAND;
            for (float y = Position.Y + GameConstants.TILE_SIZE; y < limit; y += GameConstants.TILE_SIZE)
                DrawTexture(spriteBatch, back, Color.White, new Vector2(Position.X, y));
        }
        else
        {
            float limit = cameraY + GameConstants.HUD_BAND;
            for (float y = Position.Y - GameConstants.TILE_SIZE; y > limit; y -= GameConstants.TILE_SIZE)
                DrawTexture(spriteBatch, back, Color.White, new Vector2(Position.X, y));
        }
    }

    /// <summary>
    /// Skips a missing texture, so an absent resource leaves a gap and the rest of the frame still
    /// draws.
    /// </summary>
    private static void DrawTexture(SpriteBatch batch, Texture2D? texture, Color colour, Vector2 position)
    {
        if (texture is not null)
            batch.Draw(texture, position, colour);
    }

    /// <summary>
    /// Coordinates assume a 16-pixel square. Floor and Ceiling are 2-pixel strips on the bottom and
    /// top edges, WallLeft and WallRight are strips on the right and left edges, and sloped kinds
    /// are right triangles: FloorUp fills the lower-right half, FloorDown the lower-left, CeilingUp
    /// the upper-left and CeilingDown the upper-right.
    /// </summary>
    private static (Rectangle, Vector2[]?) CreateFixture(TerrainKind kind) => kind switch
    {
        TerrainKind.Floor => (new Rectangle(0, 14, 16, 2), null),
        TerrainKind.Ceiling => (new Rectangle(0, 0, 16, 2), null),
        TerrainKind.WallLeft => (new Rectangle(14, 0, 2, 16), null),
        TerrainKind.WallRight => (new Rectangle(0, 0, 2, 16), null),
        TerrainKind.BuildingFloor or TerrainKind.BuildingCeiling or TerrainKind.BuildingMid =>
            (new Rectangle(0, 0, 16, 16), null),
        TerrainKind.FloorUp1 or TerrainKind.FloorUp2 or TerrainKind.FloorUpSpike =>
            (default, new Vector2[] { new(0f, 16f), new(16f, 0f), new(16f, 16f) }),
        TerrainKind.FloorDown1 or TerrainKind.FloorDown2 or TerrainKind.FloorDownSpike =>
            (default, new Vector2[] { new(0f, 0f), new(0f, 16f), new(16f, 16f) }),
        TerrainKind.CeilingUp1 or TerrainKind.CeilingUp2 or TerrainKind.CeilingUpSpike =>
            (default, new Vector2[] { new(0f, 0f), new(16f, 0f), new(0f, 16f) }),
        TerrainKind.CeilingDown1 or TerrainKind.CeilingDown2 or TerrainKind.CeilingDownSpike =>
            (default, new Vector2[] { new(0f, 0f), new(16f, 0f), new(16f, 16f) }),
        _ => (new Rectangle(0, 0, 16, 16), null)
    };

    /// <summary>
    /// Reports overlap if any rectangle corner is inside the triangle, any triangle vertex is
    /// inside the rectangle, or any triangle edge crosses any rectangle side; together these cover
    /// full containment either way and partial overlap.
    /// </summary>
    private static bool TriangleIntersectsRect(Vector2[] tri, Rectangle rect)
    {
        // Despite its name this holds the four corners in clockwise order, so (j + 1) % 4 later
        // pairs neighbouring corners into the four sides.
        Span<Vector2> edges =
        [
            new(rect.Left, rect.Top), new(rect.Right, rect.Top),
            new(rect.Right, rect.Bottom), new(rect.Left, rect.Bottom)
        ];

        for (int i = 0; i < 4; i++)
        {
            if (PointInTriangle(edges[i], tri[0], tri[1], tri[2]))
                return true;
        }

        for (int i = 0; i < 3; i++)
        {
            // Rectangle.Contains treats Right and Bottom as outside, and the vertex is truncated
            // to integers, so a vertex lying on those edges is left to the edge-crossing test.
            if (rect.Contains((int)tri[i].X, (int)tri[i].Y))
                return true;
        }

        for (int i = 0; i < 3; i++)
        {
            Vector2 p = tri[i];
            Vector2 q = tri[(i + 1) % 3];
            for (int j = 0; j < 4; j++)
            {
                Vector2 a = edges[j];
                Vector2 b = edges[(j + 1) % 4];
                if (SegmentsIntersect(p, q, a, b))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Solves p = a + u(c - a) + v(b - a) for barycentric u and v and accepts points on the
    /// boundary; for FloorUp's local triangle a(0,16), b(16,0), c(16,16) and p(12,14), u is 0.625
    /// and v is 0.125, summing to 0.75, so p is inside.
    /// </summary>
    private static bool PointInTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
    {
        Vector2 v0 = c - a;
        Vector2 v1 = b - a;
        Vector2 v2 = p - a;

        float dot00 = Vector2.Dot(v0, v0);
        float dot01 = Vector2.Dot(v0, v1);
        float dot02 = Vector2.Dot(v0, v2);
        float dot11 = Vector2.Dot(v1, v1);
        float dot12 = Vector2.Dot(v1, v2);

        // The determinant is zero only for a collinear triangle; every fixture triangle has area,
        // so it stays nonzero for them.
        float inv = 1f / (dot00 * dot11 - dot01 * dot01);
        float u = (dot11 * dot02 - dot01 * dot12) * inv;
        float v = (dot00 * dot12 - dot01 * dot02) * inv;
        return u >= 0f && v >= 0f && u + v <= 1f;
    }

    /// <summary>
    /// Parametric test where t places the crossing along ab and u along cd, and both lying in 0..1
    /// means the segments meet; for ab from (0,0) to (2,2) and cd from (0,2) to (2,0), denom is -8
    /// and t and u are both 0.5, giving the point (1,1).
    /// </summary>
    private static bool SegmentsIntersect(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
    {
        Vector2 r = b - a;
        Vector2 s = d - c;
        float denom = r.X * s.Y - r.Y * s.X;
        // Parallel and collinear pairs are reported as not crossing, and any overlap they have is
        // left to the two point tests.
        if (MathF.Abs(denom) < 0.0001f)
            return false;

        Vector2 qp = c - a;
        float t = (qp.X * s.Y - qp.Y * s.X) / denom;
        float u = (qp.X * r.Y - qp.Y * r.X) / denom;
        return t is >= 0f and <= 1f && u is >= 0f and <= 1f;
    }

    /// <summary>
    /// Returns the face and overhang keys for natural terrain; Floor, and any kind not listed,
    /// falls to the default floor frames, and building kinds never reach here because Draw returns
    /// before this call.
    /// </summary>
    private static (ResourceKey Face, ResourceKey Overhang) TerrainFrames(TerrainKind kind) => kind switch
    {
        TerrainKind.FloorUp1 => (ResourceKey.TerrainFloorUp10, ResourceKey.TerrainFloorUp11),
        TerrainKind.FloorUp2 => (ResourceKey.TerrainFloorUp20, ResourceKey.TerrainFloorUp21),
        TerrainKind.FloorUpSpike => (ResourceKey.TerrainFloorUpSpike0, ResourceKey.TerrainFloorUpSpike1),
        TerrainKind.FloorDown1 => (ResourceKey.TerrainFloorDown10, ResourceKey.TerrainFloorDown11),
        TerrainKind.FloorDown2 => (ResourceKey.TerrainFloorDown20, ResourceKey.TerrainFloorDown21),
        TerrainKind.FloorDownSpike => (ResourceKey.TerrainFloorDownSpike0, ResourceKey.TerrainFloorDownSpike1),
        TerrainKind.WallLeft => (ResourceKey.TerrainWallLeft0, ResourceKey.TerrainWallLeft1),
        TerrainKind.WallRight => (ResourceKey.TerrainWallRight0, ResourceKey.TerrainWallRight1),
        TerrainKind.Ceiling => (ResourceKey.TerrainCeiling0, ResourceKey.TerrainCeiling1),
        TerrainKind.CeilingUp1 => (ResourceKey.TerrainCeilingUp10, ResourceKey.TerrainCeilingUp11),
        TerrainKind.CeilingUp2 => (ResourceKey.TerrainCeilingUp20, ResourceKey.TerrainCeilingUp21),
        TerrainKind.CeilingUpSpike => (ResourceKey.TerrainCeilingUpSpike0, ResourceKey.TerrainCeilingUpSpike1),
        TerrainKind.CeilingDown1 => (ResourceKey.TerrainCeilingDown10, ResourceKey.TerrainCeilingDown11),
        TerrainKind.CeilingDown2 => (ResourceKey.TerrainCeilingDown20, ResourceKey.TerrainCeilingDown21),
        TerrainKind.CeilingDownSpike => (ResourceKey.TerrainCeilingDownSpike0, ResourceKey.TerrainCeilingDownSpike1),
        _ => (ResourceKey.TerrainFloor0, ResourceKey.TerrainFloor1)
    };
}
