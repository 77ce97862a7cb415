/*
 * Keeps the sound on/off flag and a volume value in settings.json under the local app data folder.
 * The constructor loads the file, and Save writes both values back as one JSON object.
 */
using System.Text.Json;
namespace TerrainRaider.Data;
public sealed class GameSettings
{
    private const string WEB_STORAGE_KEY = "TerrainRaiderSettings";
    private readonly string _path;
    public bool SoundEnabled { get; set; } = true;
    private int Volume { get; set; } = 10;
    public GameSettings() { var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"TerrainRaider"); Directory.CreateDirectory(directory); _path = Path.Combine(directory,"settings.json"); Load(); }
    private void Load()
    {
        if (!File.Exists(_path)) return;
        // Errors are swallowed partway through: if "sound" applies but "volume" is not a number,
        // GetInt32 throws, so sound keeps the loaded value and volume keeps its default.
        try { ApplyJson(File.ReadAllText(_path)); } catch { }
    }

    private void ApplyJson(string json)
    {
        var data = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json);
        if (data is null) return;

        // Both keys are optional; a missing key leaves the default of true or 10.
        if (data.TryGetValue("sound", out var sound)) SoundEnabled = sound.GetBoolean();
        if (data.TryGetValue("volume", out var volume)) Volume = volume.GetInt32();
    }

    public void Save()
    {
        var data = new Dictionary<string, object> { ["sound"] = SoundEnabled, ["volume"] = Volume };
        var json = JsonSerializer.Serialize(data);
        File.WriteAllText(_path, json);
    }
}
