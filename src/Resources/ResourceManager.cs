/*
 * Loads and holds every texture, sound and font the game uses, keyed by ResourceKey and stored in
 * three dictionaries. LoadAll walks the two static catalogs of content paths, then loads the font
 * and builds a 1x1 white texture in code. Each loader skips a key that is already stored, so a
 * repeat LoadAll call loads nothing again. A failed load stops LoadAll with a
 * ResourceLoadException naming the path and key. After loading, the getters and
 * Play/CreateInstance look resources up by key and return null or do nothing when a key has no
 * entry; the static Frame helpers turn an animation index into the key for that frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace TerrainRaider.Resources;

public sealed class ResourceManager
{
    /// <summary>
    /// Keys mapped to content paths, without file extension, loaded in this order by LoadAll. A key
    /// must appear here to be loaded; a key left out is never loaded, and GetTexture returns null
    /// for it.
    /// </summary>
    private static readonly (ResourceKey Key, string Path)[] TextureCatalog =
    [
        (ResourceKey.Player0, "Graphics/Player/spr_player_0"),
        (ResourceKey.Player1, "Graphics/Player/spr_player_1"),
        (ResourceKey.Player2, "Graphics/Player/spr_player_2"),
        (ResourceKey.Player3, "Graphics/Player/spr_player_3"),
        (ResourceKey.PlayerJet0, "Graphics/Player/spr_player_jet_0"),
        (ResourceKey.PlayerJet1, "Graphics/Player/spr_player_jet_1"),
        (ResourceKey.PlayerJet2, "Graphics/Player/spr_player_jet_2"),
        (ResourceKey.Bomb0, "Graphics/Player/spr_bomb_0"),
        (ResourceKey.Bomb1, "Graphics/Player/spr_bomb_1"),
        (ResourceKey.Bomb2, "Graphics/Player/spr_bomb_2"),
        (ResourceKey.Bullet, "Graphics/Player/spr_bullet"),
        (ResourceKey.Rocket0, "Graphics/Enemies/spr_enemy_rocket_0"),
        (ResourceKey.Rocket1, "Graphics/Enemies/spr_enemy_rocket_1"),
        (ResourceKey.Rocket2, "Graphics/Enemies/spr_enemy_rocket_2"),
        (ResourceKey.Rocket3, "Graphics/Enemies/spr_enemy_rocket_3"),
        (ResourceKey.Rocket4, "Graphics/Enemies/spr_enemy_rocket_4"),
        (ResourceKey.Rocket5, "Graphics/Enemies/spr_enemy_rocket_5"),
        (ResourceKey.Rocket6, "Graphics/Enemies/spr_enemy_rocket_6"),
        (ResourceKey.Missile0, "Graphics/Enemies/spr_enemy_missile_0"),
        (ResourceKey.Missile1, "Graphics/Enemies/spr_enemy_missile_1"),
        (ResourceKey.Missile2, "Graphics/Enemies/spr_enemy_missile_2"),
        (ResourceKey.Ufo0, "Graphics/Enemies/spr_enemy_ufo_0"),
        (ResourceKey.Ufo1, "Graphics/Enemies/spr_enemy_ufo_1"),
        (ResourceKey.Ufo2, "Graphics/Enemies/spr_enemy_ufo_2"),
        (ResourceKey.Ufo3, "Graphics/Enemies/spr_enemy_ufo_3"),
        (ResourceKey.Gunship0, "Graphics/Enemies/spr_enemy_gunship_0"),
        (ResourceKey.Gunship1, "Graphics/Enemies/spr_enemy_gunship_1"),
        (ResourceKey.Gunship2, "Graphics/Enemies/spr_enemy_gunship_2"),
        (ResourceKey.Gunship3, "Graphics/Enemies/spr_enemy_gunship_3"),
        (ResourceKey.Gunship4, "Graphics/Enemies/spr_enemy_gunship_4"),
        (ResourceKey.Radar0, "Graphics/Enemies/spr_enemy_radar_dish_0"),
        (ResourceKey.Radar1, "Graphics/Enemies/spr_enemy_radar_dish_1"),
        (ResourceKey.Radar2, "Graphics/Enemies/spr_enemy_radar_dish_2"),
        (ResourceKey.Radar3, "Graphics/Enemies/spr_enemy_radar_dish_3"),
        (ResourceKey.Radar4, "Graphics/Enemies/spr_enemy_radar_dish_4"),
        (ResourceKey.Radar5, "Graphics/Enemies/spr_enemy_radar_dish_5"),
        (ResourceKey.Radar6, "Graphics/Enemies/spr_enemy_radar_dish_6"),
        (ResourceKey.Radar7, "Graphics/Enemies/spr_enemy_radar_dish_7"),
        (ResourceKey.Radar8, "Graphics/Enemies/spr_enemy_radar_dish_8"),
        (ResourceKey.Meteor0, "Graphics/Enemies/spr_meteor_0"),
        (ResourceKey.Meteor1, "Graphics/Enemies/spr_meteor_1"),
        (ResourceKey.Meteor2, "Graphics/Enemies/spr_meteor_2"),
        (ResourceKey.FuelTank, "Graphics/Enemies/spr_enemy_fuel_tank"),
        (ResourceKey.FuelBoost, "Graphics/Enemies/spr_enemy_fuel_boost"),
        (ResourceKey.MysteryTarget, "Graphics/Enemies/spr_enemy_mystery_target"),
        (ResourceKey.Parachute, "Graphics/Enemies/spr_enemy_parachute"),
        (ResourceKey.EndLevelBase, "Graphics/Enemies/spr_enemy_end_level_base"),
        (ResourceKey.TerrainFloor0, "Graphics/Terrain/spr_terrain_floor_0"),
        (ResourceKey.TerrainFloor1, "Graphics/Terrain/spr_terrain_floor_1"),
        (ResourceKey.TerrainFloorUp10, "Graphics/Terrain/spr_terrain_floor_up1_0"),
        (ResourceKey.TerrainFloorUp11, "Graphics/Terrain/spr_terrain_floor_up1_1"),
        (ResourceKey.TerrainFloorUp20, "Graphics/Terrain/spr_terrain_floor_up2_0"),
        (ResourceKey.TerrainFloorUp21, "Graphics/Terrain/spr_terrain_floor_up2_1"),
        (ResourceKey.TerrainFloorUpSpike0, "Graphics/Terrain/spr_terrain_floor_up_spike_0"),
        (ResourceKey.TerrainFloorUpSpike1, "Graphics/Terrain/spr_terrain_floor_up_spike_1"),
        (ResourceKey.TerrainFloorDown10, "Graphics/Terrain/spr_terrain_floor_down1_0"),
        (ResourceKey.TerrainFloorDown11, "Graphics/Terrain/spr_terrain_floor_down1_1"),
        (ResourceKey.TerrainFloorDown20, "Graphics/Terrain/spr_terrain_floor_down2_0"),
        (ResourceKey.TerrainFloorDown21, "Graphics/Terrain/spr_terrain_floor_down2_1"),
        (ResourceKey.TerrainFloorDownSpike0, "Graphics/Terrain/spr_terrain_floor_down_spike_0"),
        (ResourceKey.TerrainFloorDownSpike1, "Graphics/Terrain/spr_terrain_floor_down_spike_1"),
        (ResourceKey.TerrainWallLeft0, "Graphics/Terrain/spr_terrain_wall_left_0"),
        (ResourceKey.TerrainWallLeft1, "Graphics/Terrain/spr_terrain_wall_left_1"),
        (ResourceKey.TerrainWallRight0, "Graphics/Terrain/spr_terrain_wall_right_0"),
        (ResourceKey.TerrainWallRight1, "Graphics/Terrain/spr_terrain_wall_right_1"),
        (ResourceKey.TerrainCeiling0, "Graphics/Terrain/spr_terrain_ceiling_0"),
        (ResourceKey.TerrainCeiling1, "Graphics/Terrain/spr_terrain_ceiling_1"),
        (ResourceKey.TerrainCeilingUp10, "Graphics/Terrain/spr_terrain_ceiling_up1_0"),
        (ResourceKey.TerrainCeilingUp11, "Graphics/Terrain/spr_terrain_ceiling_up1_1"),
        (ResourceKey.TerrainCeilingUp20, "Graphics/Terrain/spr_terrain_ceiling_up2_0"),
        (ResourceKey.TerrainCeilingUp21, "Graphics/Terrain/spr_terrain_ceiling_up2_1"),
        (ResourceKey.TerrainCeilingUpSpike0, "Graphics/Terrain/spr_terrain_ceiling_up_spike_0"),
        (ResourceKey.TerrainCeilingUpSpike1, "Graphics/Terrain/spr_terrain_ceiling_up_spike_1"),
        (ResourceKey.TerrainCeilingUpSpike2, "Graphics/Terrain/spr_terrain_ceiling_up_spike_2"),
        (ResourceKey.TerrainCeilingDown10, "Graphics/Terrain/spr_terrain_ceiling_down1_0"),
        (ResourceKey.TerrainCeilingDown11, "Graphics/Terrain/spr_terrain_ceiling_down1_1"),
        (ResourceKey.TerrainCeilingDown20, "Graphics/Terrain/spr_terrain_ceiling_down2_0"),
        (ResourceKey.TerrainCeilingDown21, "Graphics/Terrain/spr_terrain_ceiling_down2_1"),
        (ResourceKey.TerrainCeilingDownSpike0, "Graphics/Terrain/spr_terrain_ceiling_down_spike_0"),
        (ResourceKey.TerrainCeilingDownSpike1, "Graphics/Terrain/spr_terrain_ceiling_down_spike_1"),
        (ResourceKey.TerrainBuildingFloor0, "Graphics/Terrain/spr_terrain_building_floor_0"),
        (ResourceKey.TerrainBuildingFloor1, "Graphics/Terrain/spr_terrain_building_floor_1"),
        (ResourceKey.TerrainBuildingFloor2, "Graphics/Terrain/spr_terrain_building_floor_2"),
        (ResourceKey.TerrainBuildingCeiling0, "Graphics/Terrain/spr_terrain_building_ceiling_0"),
        (ResourceKey.TerrainBuildingCeiling1, "Graphics/Terrain/spr_terrain_building_ceiling_1"),
        (ResourceKey.BuildingMid, "Graphics/Terrain/spr_building_mid_collision"),
        (ResourceKey.Background1, "Graphics/Backgrounds/bk_background1"),
        (ResourceKey.Background2, "Graphics/Backgrounds/bk_background2"),
        (ResourceKey.Background3, "Graphics/Backgrounds/bk_background3"),
        (ResourceKey.Background4, "Graphics/Backgrounds/bk_background4"),
        (ResourceKey.BkEarth, "Graphics/Backgrounds/bk_earth"),
        (ResourceKey.BkBuilding1, "Graphics/Backgrounds/bk_building_1"),
        (ResourceKey.BkBuilding2, "Graphics/Backgrounds/bk_building_2"),
        (ResourceKey.BkBuilding3, "Graphics/Backgrounds/bk_building_3"),
        (ResourceKey.BkBuildingBottom1, "Graphics/Backgrounds/bk_building_bottom_1"),
        (ResourceKey.BkBuildingBottom2, "Graphics/Backgrounds/bk_building_bottom_2"),
        (ResourceKey.Explosion0, "Graphics/Effects/spr_explosion_0"),
        (ResourceKey.Explosion1, "Graphics/Effects/spr_explosion_1"),
        (ResourceKey.Explosion2, "Graphics/Effects/spr_explosion_2"),
        (ResourceKey.Explosion3, "Graphics/Effects/spr_explosion_3"),
        (ResourceKey.Explosion4, "Graphics/Effects/spr_explosion_4"),
        (ResourceKey.Explosion5, "Graphics/Effects/spr_explosion_5"),
        (ResourceKey.FuelGauge0, "Graphics/UI/spr_fuel_gauge_0"),
        (ResourceKey.FuelGauge1, "Graphics/UI/spr_fuel_gauge_1"),
        (ResourceKey.SoundIcon0, "Graphics/UI/spr_sound_0"),
        (ResourceKey.SoundIcon1, "Graphics/UI/spr_sound_1")
    ];

    /// <summary>
    /// Music and sound effects alike are loaded as SoundEffect. Music loops through CreateInstance
    /// with loop set to true rather than a separate music type.
    /// </summary>
    private static readonly (ResourceKey Key, string Path)[] SoundCatalog =
    [
        (ResourceKey.MusicMountains, "Audio/Music/snd_background_mountains"),
        (ResourceKey.MusicCaves, "Audio/Music/snd_background_caves"),
        (ResourceKey.MusicMeteors, "Audio/Music/snd_background_meteors"),
        (ResourceKey.MusicCityWall, "Audio/Music/snd_background_city_wall"),
        (ResourceKey.MusicCityInterior, "Audio/Music/snd_background_city_interior"),
        (ResourceKey.MusicCityTarget, "Audio/Music/snd_background_city_target"),
        (ResourceKey.SfxShootNormal, "Audio/SFX/snd_player_shoot_normal"),
        (ResourceKey.SfxShootBoosted, "Audio/SFX/snd_player_shoot_boosted"),
        (ResourceKey.SfxBomb, "Audio/SFX/snd_player_bomb"),
        (ResourceKey.SfxBombExplode, "Audio/SFX/snd_player_bomb_explode"),
        (ResourceKey.SfxPlayerExplode, "Audio/SFX/snd_player_explode"),
        (ResourceKey.SfxEnemyRocket, "Audio/SFX/snd_enemy_rocket"),
        (ResourceKey.SfxEnemyGunship, "Audio/SFX/snd_enemy_gunship"),
        (ResourceKey.SfxEnemyUfo, "Audio/SFX/snd_enemy_ufo"),
        (ResourceKey.SfxEnemyBase, "Audio/SFX/snd_enemy_base_destroyed"),
        (ResourceKey.SfxBoostedShip, "Audio/SFX/snd_boosted_ship"),
        (ResourceKey.SfxNewZone, "Audio/SFX/snd_new_zone"),
        (ResourceKey.SfxCourseCompleted, "Audio/SFX/snd_course_completed"),
        (ResourceKey.SfxSoundOn, "Audio/SFX/snd_sound_on")
    ];

    /// <summary>
    /// The dictionaries start empty and are filled only by LoadAll, so every getter returns null
    /// until LoadAll has run.
    /// </summary>
    private ContentManager _content;
    private readonly Dictionary<ResourceKey, Texture2D> _textures;
    private readonly Dictionary<ResourceKey, SpriteFont> _fonts;
    private readonly Dictionary<ResourceKey, SoundEffect> _sounds;

    public ResourceManager(ContentManager content)
    {
        _content = content;
        _textures = [];
        _fonts = [];
        _sounds = [];
    }

    /// <summary>
    /// The graphics device is needed only to create the white pixel texture. The order is textures,
    /// sounds, font, then the white pixel, so a failing texture stops the load before any sound is
    /// loaded.
    /// </summary>
    public void LoadAll(GraphicsDevice graphicsDevice)
    {
        foreach (var (key, path) in TextureCatalog)
        {
            SetTextureIfMissing(key, path);
        }

        foreach (var (key, path) in SoundCatalog)
        {
            SetSoundIfMissing(key, path);
        }

        SetFontIfMissing(ResourceKey.ArcadeFont, "Graphics/Fonts/arcade");

        // Built in code because it has no content file. It gives a plain white 1x1 texture that
        // can be stretched and tinted when drawn, and the ContainsKey check stops a repeat call
        // from creating a second one.
        if (!_textures.ContainsKey(ResourceKey.WhitePixel))
        {
            Texture2D whitePixel = new(graphicsDevice, 1, 1);
            whitePixel.SetData([Color.White]);
            _textures[ResourceKey.WhitePixel] = whitePixel;
        }
    }

    /// <summary>
    /// Returns null, not an exception, for a key that was never loaded, so callers drawing with the
    /// result must expect null.
    /// </summary>
    public Texture2D GetTexture(ResourceKey key)
    {
        return _textures.GetValueOrDefault(key);
    }

    public SpriteFont GetFont(ResourceKey key)
    {
        return _fonts.GetValueOrDefault(key);
    }

    private SoundEffect GetSound(ResourceKey key)
    {
        return _sounds.GetValueOrDefault(key);
    }

    /// <summary>
    /// Fire-and-forget playback at the given volume with no pitch shift and centre pan; a missing
    /// sound is silently skipped. The master volume is set before the lookup, so it is applied even
    /// when nothing plays.
    /// </summary>
    public void Play(ResourceKey key, float volume = 1f)
    {
        EnsureMasterVolume();
        SoundEffect sound = GetSound(key);
        if (sound == null)
        {
            return;
        }

        sound.Play(volume, 0f, 0f);
    }

    /// <summary>
    /// The caller gets its own instance to start, stop and dispose of, and must check for null when
    /// the key has no sound. Volume is reset to full, so loudness for looping music comes from the
    /// master volume unless the caller changes it.
    /// </summary>
    public SoundEffectInstance CreateInstance(ResourceKey key, bool loop)
    {
        EnsureMasterVolume();
        SoundEffect sound = GetSound(key);
        if (sound == null)
        {
            return null;
        }

        SoundEffectInstance instance = sound.CreateInstance();
        instance.IsLooped = loop;
        instance.Volume = 1f;

        return instance;
    }

    /// <summary>
    /// SoundEffect.MasterVolume is a global setting, so this overwrites any value set elsewhere
    /// each time a sound is played or an instance is created.
    /// </summary>
    private static void EnsureMasterVolume()
    {
        SoundEffect.MasterVolume = GameConstants.MASTER_AUDIO_VOLUME;
    }

    /// <summary>
    /// Each helper adds the clamped index to the first frame key, so it gives the right frame only
    /// if that animation's keys are declared one after another in ResourceKey. An index out of
    /// range sticks to the end frame instead of wrapping: PlayerFrame(7) gives Player3 and
    /// PlayerFrame(-1) gives Player0.
    /// </summary>
    public static ResourceKey PlayerFrame(int index) => ResourceKey.Player0 + Math.Clamp(index, 0, 3);
    public static ResourceKey PlayerJetFrame(int index) => ResourceKey.PlayerJet0 + Math.Clamp(index, 0, 2);
    public static ResourceKey BombFrame(int index) => ResourceKey.Bomb0 + Math.Clamp(index, 0, 2);
    public static ResourceKey ExplosionFrame(int index) => ResourceKey.Explosion0 + Math.Clamp(index, 0, 5);
    public static ResourceKey RocketFrame(int index) => ResourceKey.Rocket0 + Math.Clamp(index, 0, 6);
    public static ResourceKey MissileFrame(int index) => ResourceKey.Missile0 + Math.Clamp(index, 0, 2);
    public static ResourceKey UfoFrame(int index) => ResourceKey.Ufo0 + Math.Clamp(index, 0, 3);
    public static ResourceKey GunshipFrame(int index) => ResourceKey.Gunship0 + Math.Clamp(index, 0, 4);
    public static ResourceKey RadarFrame(int index) => ResourceKey.Radar0 + Math.Clamp(index, 0, 8);
    public static ResourceKey MeteorFrame(int index) => ResourceKey.Meteor0 + Math.Clamp(index, 0, 2);

    /// <summary>
    /// Any exception from the content pipeline, such as a missing or badly built asset, is wrapped
    /// with the path and key. The key is added only after Load returns, so a failed key stays
    /// absent.
    /// </summary>
    private void SetTextureIfMissing(ResourceKey key, string path)
    {
        if (_textures.ContainsKey(key))
        {
            return;
        }

        try
        {
            _textures[key] = _content.Load<Texture2D>(path);
        }
        catch (Exception ex)
        {
            throw new ResourceLoadException($"Failed to load texture '{path}' ({key}).", ex);
        }
    }

    /// <summary>
    /// The glyph texture is changed before the font is stored, so every text drawn with this key
    /// uses the hard-edged version.
    /// </summary>
    private void SetFontIfMissing(ResourceKey key, string path)
    {
        if (_fonts.ContainsKey(key))
        {
            return;
        }

        try
        {
            SpriteFont font = _content.Load<SpriteFont>(path);
            MakeFontPixelPerfect(font);
            _fonts[key] = font;
        }
        catch (Exception ex)
        {
            throw new ResourceLoadException($"Failed to load font '{path}' ({key}).", ex);
        }
    }

    /// <summary>
    /// Replaces the font's smoothed glyph edges with fully opaque or fully clear pixels, in place
    /// on the font's own texture. The data is read back from the GPU, filtered on the CPU and
    /// written back. With the default threshold, alpha 128 becomes opaque white and alpha 127
    /// becomes transparent. All colour is dropped in favour of white, so text colour must come from
    /// the tint passed when drawing.
    /// </summary>
    private static void MakeFontPixelPerfect(SpriteFont font, byte alphaThreshold = 128)
    {
        Texture2D tex = font.Texture;
        Color[] data = new Color[tex.Width * tex.Height];

        tex.GetData(data);

        for (int i = 0; i < data.Length; i++)
            data[i] = data[i].A >= alphaThreshold ? Color.White : Color.Transparent;

        tex.SetData(data);
    }

    /// <summary>
    /// Follows the same rules as the texture loader: already-loaded keys are skipped, and a failure
    /// is rethrown with the path and key.
    /// </summary>
    private void SetSoundIfMissing(ResourceKey key, string path)
    {
        if (_sounds.ContainsKey(key))
        {
            return;
        }

        try
        {
            _sounds[key] = _content.Load<SoundEffect>(path);
        }
        catch (Exception ex)
        {
            throw new ResourceLoadException($"Failed to load sound '{path}' ({key}).", ex);
        }
    }
}
