/*
 * Tuning values and shared enums for the game. The logical screen is 1080 by 1080, while gameplay
 * is laid out in a 400 by 400 view.
 */
using Microsoft.Xna.Framework;
namespace TerrainRaider;
public static class GameConstants
{
    public const int LOGICAL_WIDTH = 1080;
    public const int LOGICAL_HEIGHT = 1080;
    private const int DESIGN_HEIGHT = 400;
    /// <summary>
    /// Matches LOGICAL_WIDTH over VIEW_WIDTH: 1080 / 400 = 2.7.
    /// </summary>
    public const float CONTENT_SCALE = 2.7f;
    public const float FONT_SCALE = 0.6944444f;
    public const float VIEW_WIDTH = 400f, VIEW_HEIGHT = 400f, HUD_BAND = 32f;
    public const int TILE_SIZE = 16;
    public const float SCROLL_SPEED = 2f;
    public const float PLAYER_SPEED = 2.5f, PLAYER_SPEED_BOOSTED = 3f, FUEL_DRAIN_PER_SECOND = 1.8f;
    /// <summary>
    /// MAX_RECORDING_STEPS is the cap that DemoRecorder.RecordStep applies; steps past it are not
    /// stored.
    /// </summary>
    public const int STARTING_LIVES = 3, BONUS_LIFE_SCORE = 10000, MAX_BOMBS = 2, BULLET_COOLDOWN_FRAMES = 10, BOMB_COOLDOWN_FRAMES = 10, MAX_RECORDING_STEPS = 7000;
    public const int RNG_BASE_SEED = 54321;
    private const int WRAP_THRESHOLD = 384;
    public const int WRAP_OFFSET = 576, WRAP_TRIGGER_X = 1248;
    /// <summary>
    /// VISIBILITY_BORDER is the margin AudioManager passes to Ufo.IsVisible when it decides whether
    /// the UFO loop plays.
    /// </summary>
    public const float VISIBILITY_BORDER = 32f, ROOM_SPEED = 60f, MASTER_AUDIO_VOLUME = 1f;
    /// <summary>
    /// Ufo uses DEPTH_INSTANCES; the other depths run from the most negative value for city terrain
    /// up to zero.
    /// </summary>
    public const int DEPTH_TERRAIN_CITY = -6000,DEPTH_TERRAIN = -4000,DEPTH_ENEMY_METEOR = -3000,DEPTH_EXPLOSION = -2000,
                     DEPTH_ENEMY_PARACHUTE = -1000,DEPTH_INSTANCES = 0;
    public const int SCORE_SURVIVAL=10,SCORE_ROCKET_GROUND=50,SCORE_ROCKET_LAUNCHED=80,SCORE_MISSILE=90,SCORE_UFO=100,SCORE_RADAR_DISH=120,SCORE_FUEL_TANK=150,SCORE_GUNSHIP=200;
    public const int SCORE_MYSTERY_1=100,SCORE_MYSTERY_2=200,SCORE_MYSTERY_3=300,SCORE_END_LEVEL_BASE=800;
}
/// <summary>
/// Title starts at 1, so default(GameMode), which is 0, is not a named member.
/// </summary>
public enum GameMode{Title=1,Demo,Game,Paused,QuitToTitle}
public enum MoveDir{Up,Down,Right}
public enum TerrainDir {N, Ne, E, Se, S}
public enum TerrainKind {
    Floor, FloorUp1, FloorUp2, FloorUpSpike, FloorDown1, FloorDown2, FloorDownSpike,
    WallLeft, WallRight, Ceiling, CeilingUp1, CeilingUp2, CeilingUpSpike,
    CeilingDown1, CeilingDown2, CeilingDownSpike, BuildingFloor, BuildingCeiling, BuildingMid
}
/// <summary>
/// AudioManager gives each zone except Cleared its own music key.
/// </summary>
public enum Zone { Mountains, Caves, Meteors, CityWall, CityInterior, CityTarget, Cleared }
public enum TitleMode { Instructions, ScoreRanking, ScoreTable, Demo }
public enum BombStatus { Drop, Slowing, Falling }
