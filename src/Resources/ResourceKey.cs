/*
 * Names every texture, font, music track and sound effect the game loads, one member per asset.
 * Numbered suffixes separate frames or variants of the same object, such as Ufo0 to Ufo3, which
 * Ufo selects by its animation index through ResourceManager.UfoFrame. AudioManager uses the Music
 * keys by zone and SfxEnemyUfo and SfxBoostedShip for its loops.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
namespace TerrainRaider.Resources;
/// <summary>
/// Members take implicit values in declaration order, so inserting one in the middle renumbers
/// every member after it for any code that handles these as integers.
/// </summary>
public enum ResourceKey {
    Player0,Player1,Player2,Player3,PlayerJet0,PlayerJet1,PlayerJet2,
    Bomb0,Bomb1,Bomb2,Bullet,
    Rocket0,Rocket1,Rocket2,Rocket3,Rocket4,Rocket5,Rocket6,
    Missile0,Missile1,Missile2,
    /// <summary>
    /// The four Ufo frames match the four values that Ufo._animation cycles through.
    /// </summary>
    Ufo0,Ufo1,Ufo2,Ufo3,Gunship0,Gunship1,Gunship2,Gunship3,Gunship4,
    Radar0,Radar1,Radar2,Radar3,Radar4,Radar5,Radar6,Radar7,Radar8,
    Meteor0,Meteor1,Meteor2,FuelTank,FuelBoost,MysteryTarget,Parachute,EndLevelBase,
    TerrainFloor0,TerrainFloor1,TerrainFloorUp10,TerrainFloorUp11,TerrainFloorUp20,TerrainFloorUp21,TerrainFloorUpSpike0,TerrainFloorUpSpike1,
    TerrainFloorDown10,TerrainFloorDown11,TerrainFloorDown20,TerrainFloorDown21,TerrainFloorDownSpike0,TerrainFloorDownSpike1,
    TerrainWallLeft0,TerrainWallLeft1,TerrainWallRight0,TerrainWallRight1,TerrainCeiling0,TerrainCeiling1,
    TerrainCeilingUp10,TerrainCeilingUp11,TerrainCeilingUp20,TerrainCeilingUp21,TerrainCeilingUpSpike0,TerrainCeilingUpSpike1,TerrainCeilingUpSpike2,
    TerrainCeilingDown10,TerrainCeilingDown11,TerrainCeilingDown20,TerrainCeilingDown21,TerrainCeilingDownSpike0,TerrainCeilingDownSpike1,
    TerrainBuildingFloor0,TerrainBuildingFloor1,TerrainBuildingFloor2,TerrainBuildingCeiling0,TerrainBuildingCeiling1,BuildingMid,
    Background1,Background2,Background3,Background4,BkEarth,BkBuilding1,BkBuilding2,BkBuilding3,BkBuildingBottom1,BkBuildingBottom2,
    Explosion0,Explosion1,Explosion2,Explosion3,Explosion4,Explosion5,
    FuelGauge0,FuelGauge1,SoundIcon0,SoundIcon1,WhitePixel,ArcadeFont,
    /// <summary>
    /// There is one music key for each zone except Cleared, and AudioManager maps them by name
    /// rather than by position.
    /// </summary>
    MusicMountains,MusicCaves,MusicMeteors,MusicCityWall,MusicCityInterior,MusicCityTarget,
    /// <summary>
    /// SfxEnemyUfo and SfxBoostedShip are created as looping instances in AudioManager.Update.
    /// </summary>
    SfxShootNormal,SfxShootBoosted,SfxBomb,SfxBombExplode,SfxPlayerExplode,SfxEnemyRocket,SfxEnemyGunship,SfxEnemyUfo,SfxEnemyBase,SfxBoostedShip,SfxNewZone,SfxCourseCompleted,SfxSoundOn
}
