/*
 * Records the player's input for each game step (two axes, fire, bomb) and stores it as JSON in
 * the local app data Saves folder, so it can be replayed later by step number. A new recording
 * replaces the stored demo only when that life scored higher than the stored demo; otherwise the
 * stored demo is read back into memory. Five parallel lists share one index, so entry i of each
 * belongs to the same recorded step. During playback a cursor only moves forward, so steps must be
 * requested in increasing order after BeginPlayback.
 */
using System.Text.Json;
namespace TerrainRaider.Data;

public sealed class DemoRecorder
{
    private const string WEB_STORAGE_KEY = "TerrainRaiderDemo";
    public bool IsRecording { get; private set; }
    private bool IsPlaying { get; set; }
    private int DemoScore { get; set; }
    /// <summary>
    /// The five lists are indexed together; _playbackIndex is the playback cursor into them.
    /// </summary>
    private readonly List<int> _steps = [], _xaxis = [], _yaxis = []; private readonly List<bool> _fire = [], _bomb = []; private int _playbackIndex; private readonly string _path;
    public int StepCount => _steps.Count;
    /// <summary>
    /// Loading in the constructor makes a saved demo available for playback before anything is
    /// recorded in this session.
    /// </summary>
    public DemoRecorder() { var d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TerrainRaider", "Saves"); Directory.CreateDirectory(d); _path = Path.Combine(d, "gameplay.dat"); Load(); }
    /// <summary>
    /// Clearing drops the loaded demo from memory; StopRecording reads it back from file if the new
    /// run is not kept.
    /// </summary>
    public void BeginRecording() { _steps.Clear(); _xaxis.Clear(); _yaxis.Clear(); _fire.Clear(); _bomb.Clear(); IsRecording = true; IsPlaying = false; }
    /// <summary>
    /// Steps past MAX_RECORDING_STEPS are dropped silently while recording continues.
    /// </summary>
    public void RecordStep(int gameStep, int x, int y, bool fire, bool bomb) { if (!IsRecording || _steps.Count >= GameConstants.MAX_RECORDING_STEPS) return; _steps.Add(gameStep); _xaxis.Add(x); _yaxis.Add(y); _fire.Add(fire); _bomb.Add(bomb); }
    /// <summary>
    /// The file is rewritten only when this life's score beats the stored demo score and at least
    /// one step was recorded. Otherwise the stored demo is loaded back.
    /// </summary>
    public void StopRecording(GameWorld world) { if (!IsRecording) return; IsRecording = false; if (world.ScoreThisLife <= DemoScore || _steps.Count == 0) { Load(); return; } DemoScore = world.ScoreThisLife; Save(); }
    public void BeginPlayback() { IsPlaying = true; IsRecording = false; _playbackIndex = 0; }
    public bool TryGetPlayback(int gameStep, out int x, out int y, out bool fire, out bool bomb)
    {
        x = y = 0; fire = bomb = false; if (!IsPlaying || _steps.Count == 0) return false;
        while (_playbackIndex < _steps.Count && _steps[_playbackIndex] < gameStep) _playbackIndex++;
        // Returns false once every recorded step has been used up, which ends the playback.
        if (_playbackIndex >= _steps.Count) return false;
        // If no entry exists for this exact step, it returns true with zeroed input: a request for
        // 6 with next entry 9 gives x = y = 0 and leaves the cursor in place.
        if (_steps[_playbackIndex] != gameStep) return true;
        x = _xaxis[_playbackIndex]; y = _yaxis[_playbackIndex]; fire = _fire[_playbackIndex]; bomb = _bomb[_playbackIndex]; _playbackIndex++; return true;
    }
    private void Save() { var json = JsonSerializer.Serialize(new DemoFile { DemoScore = DemoScore, Steps = [.. _steps], XAxis = [.. _xaxis], YAxis = [.. _yaxis], Fire = [.. _fire], Bomb = [.. _bomb] }); File.WriteAllText(_path, json); }
    /// <summary>
    /// A missing file leaves the current data as it is, and read or parse errors are swallowed.
    /// </summary>
    private void Load() { if (!File.Exists(_path)) return; try { ApplyDemo(File.ReadAllText(_path)); } catch { } }

    private void ApplyDemo(string json)
    {
        var data = JsonSerializer.Deserialize<DemoFile>(json);
        // A file with no Steps array is ignored entirely, so the current demo stays as it is.
        if (data?.Steps is null) return;

        DemoScore = data.DemoScore;
        _steps.Clear();
        _xaxis.Clear();
        _yaxis.Clear();
        _fire.Clear();
        _bomb.Clear();
        _steps.AddRange(data.Steps);
        // An absent axis or button array loads as an empty list.
        _xaxis.AddRange(data.XAxis ?? []);
        _yaxis.AddRange(data.YAxis ?? []);
        _fire.AddRange(data.Fire ?? []);
        _bomb.AddRange(data.Bomb ?? []);
    }

    private sealed class DemoFile
    {
        public int DemoScore { get; init; }
        public int[]? Steps { get; init; }
        public int[]? XAxis { get; init; }
        public int[]? YAxis { get; init; }
        public bool[]? Fire { get; init; }
        public bool[]? Bomb { get; init; }
    }
}
