/*
 * Holds the ten best scores in descending order, all starting at 10000, and stores them as JSON
 * keyed "1" to "10" under the Saves folder. Loading overrides only the ranks present in the file,
 * and each successful insert saves the table straight away.
 */
using System.Text.Json;
namespace TerrainRaider.Data;
public sealed class HighScoreTable
{
    private const string WEB_STORAGE_KEY = "TerrainRaiderHighScores";
    public int[] Ranks { get; } = new int[10];
    private readonly string _path;
    public HighScoreTable()
    {
        for (var i = 0; i < Ranks.Length; i++) Ranks[i] = 10000;
        var directory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "TerrainRaider","Saves");
        Directory.CreateDirectory(directory);
        _path = Path.Combine(directory,"score_ranks.dat"); Load();
    }
    private void Load()
    {
        if (!File.Exists(_path)) return;
        try { ApplyJson(File.ReadAllText(_path)); } catch { }
    }

    private void ApplyJson(string json)
    {
        var data = JsonSerializer.Deserialize<Dictionary<string, int>>(json);
        if (data is null) return;

        for (var i = 0; i < 10; i++)
        {
            if (data.TryGetValue((i + 1).ToString(), out var score)) Ranks[i] = score;
        }
    }

    private void Save()
    {
        var data = new Dictionary<string, int>();
        for (var i = 0; i < 10; i++) data[(i + 1).ToString()] = Ranks[i];
        var json = JsonSerializer.Serialize(data);
        File.WriteAllText(_path, json);
    }
    public int TryInsert(int score)
    {
        // Ranks[^1] is the lowest kept score; a score equal to it does not enter, and 0 means "not
        // placed".
        if (score <= Ranks[^1]) return 0;
        // The strict comparison places a tie below existing equal scores: with ranks [12000,
        // 11000, 10000, ...], a score of 11000 lands at index 2, shifts the rest down by one,
        // drops the last entry and returns rank 3.
        for (var i = 0; i < Ranks.Length; i++) if (score > Ranks[i]) {
            for (var j = Ranks.Length - 1; j > i; j--) Ranks[j] = Ranks[j - 1]; Ranks[i] = score; Save(); return i + 1;
        }
        return 0;
    }
}
