/*
 * Drives the looping audio from game state: one background track chosen by zone, a UFO loop while
 * any live UFO is on screen, and an engine loop while the player's ship is boosted. Update runs
 * every frame and calls PlayZoneMusic, which restarts the track only when the zone changes or
 * playback has stopped. Turning sound off stops all three instances and clears the remembered
 * zone, so the next enabled call starts the music again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using TerrainRaider.Enemies;
using TerrainRaider.Resources;
namespace TerrainRaider.Audio;
public sealed class AudioManager(ResourceManager resources)
{
    private ResourceManager _resources = resources;
    private SoundEffectInstance? _bgm, _ufoLoop, _boostLoop;
    private Zone? _currentMusicZone;
    public void OnModeChanged(GameWorld world) { if (!world.SoundEnabled) StopAll(); else PlayZoneMusic(world); }
    public void PlayZoneMusic(GameWorld world)
    {
        if (!world.SoundEnabled) return;
        // Returning here keeps the same track playing across frames instead of restarting it on
        // every Update.
        if (_currentMusicZone == world.Zone && _bgm?.State == SoundState.Playing) return;
        _bgm?.Stop(); _bgm?.Dispose(); _bgm = null;
        _currentMusicZone = world.Zone;
        // Zones without a track of their own, such as Cleared, fall back to the mountains music.
        var key = world.Zone switch { Zone.Mountains=>ResourceKey.MusicMountains, Zone.Caves=>ResourceKey.MusicCaves, Zone.Meteors=>ResourceKey.MusicMeteors, Zone.CityWall=>ResourceKey.MusicCityWall, Zone.CityInterior=>ResourceKey.MusicCityInterior, Zone.CityTarget=>ResourceKey.MusicCityTarget, _=>ResourceKey.MusicMountains };
        _bgm = _resources.CreateInstance(key, true);
        _bgm?.Play();
    }
    public void Update(GameWorld world)
    {
        if (!world.SoundEnabled) { StopAll(); return; }
        PlayZoneMusic(world);
        var ufoVisible = false; foreach (var e in world.Entities) if (e is Ufo u && e.Alive && u.IsVisible(world.CameraX, world.CameraY, GameConstants.VISIBILITY_BORDER)) { ufoVisible = true; break; }
        // The loop instance is created once and reused; when no UFO is visible it is only stopped,
        // so it can be played again later.
        if (ufoVisible) { _ufoLoop ??= _resources.CreateInstance(ResourceKey.SfxEnemyUfo, true); if (_ufoLoop?.State != SoundState.Playing) _ufoLoop?.Play(); } else _ufoLoop?.Stop();
        if (world.Player is {Alive:true} p && (p.BoostedEngines || p.BoostedWeapons)) { _boostLoop ??= _resources.CreateInstance(ResourceKey.SfxBoostedShip, true); if (_boostLoop?.State != SoundState.Playing) _boostLoop?.Play(); }
        else _boostLoop?.Stop();
    }
    /// <summary>
    /// Clearing the zone makes the next PlayZoneMusic call treat the current zone as new and create
    /// a fresh track.
    /// </summary>
    public void StopAll() { _bgm?.Stop(); _ufoLoop?.Stop(); _boostLoop?.Stop(); _currentMusicZone = null; }
}
