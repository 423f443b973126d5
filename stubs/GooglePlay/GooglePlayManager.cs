// Stand-in of the Google Play games plugin (not the plugin, no sign-in and no server): today's
// leaderboards are kept in gp_scores.json in the working folder, and the signed-in player is the
// one that the environment variable GP_PLAYER names ("Player" when unset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

public enum GPBoardTimeSpan
{
    TODAY
}

public enum GPCollectionType
{
    GLOBAL
}

public class GP_Player
{
    public string name;
}

public class GP_Score
{
    public int Rank;
    public long LongScore;
    public GP_Player Player;
}

public class GP_Leaderboard
{
    private readonly List<GP_Score> scores;

    public GP_Leaderboard(List<GP_Score> scores) => this.scores = scores;

    public List<GP_Score> GetScoresList(GPBoardTimeSpan timeSpan, GPCollectionType collection) => scores;
}

public class GP_LeaderboardResult
{
    public GP_Leaderboard Leaderboard;
}

public class GooglePlayManager
{
    public const string ScoresFile = "gp_scores.json";

    public static GooglePlayManager Instance { get; } = new GooglePlayManager();

    public static bool IsLeaderboardsDataLoaded { get; set; }

    public static event Action<GP_LeaderboardResult> ActionScoresListLoaded;

    public void LoadLeaderBoards() => IsLeaderboardsDataLoaded = true;

    /// <summary>
    /// Keeps the signed-in player's best score of the day on that board.
    /// </summary>
    public void SubmitScoreById(string leaderboardId, long score)
    {
        Dictionary<string, Dictionary<string, long>> boards = Read();
        Dictionary<string, long> board = boards.GetValueOrDefault(Today(leaderboardId)) ?? new Dictionary<string, long>();
        string player = Environment.GetEnvironmentVariable("GP_PLAYER") ?? "Player";
        board[player] = board.TryGetValue(player, out long best) ? Math.Max(best, score) : score;
        boards[Today(leaderboardId)] = board;
        File.WriteAllText(ScoresFile, JsonSerializer.Serialize(boards));
    }

    /// <summary>
    /// Raises ActionScoresListLoaded with the board's scores of the day, best first, ranked from 1.
    /// </summary>
    public void LoadTopScores(string leaderboardId, GPBoardTimeSpan timeSpan, GPCollectionType collection, int maxResults)
    {
        List<GP_Score> scores = (Read().GetValueOrDefault(Today(leaderboardId)) ?? new Dictionary<string, long>())
            .OrderByDescending(s => s.Value).Take(maxResults)
            .Select((s, i) => new GP_Score { Rank = i + 1, LongScore = s.Value, Player = new GP_Player { name = s.Key } })
            .ToList();
        ActionScoresListLoaded?.Invoke(new GP_LeaderboardResult { Leaderboard = new GP_Leaderboard(scores) });
    }

    private static string Today(string leaderboardId) => $"{leaderboardId} {DateTime.Today:yyyy-MM-dd}";

    private static Dictionary<string, Dictionary<string, long>> Read() => File.Exists(ScoresFile)
        ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, long>>>(File.ReadAllText(ScoresFile))
        : new Dictionary<string, Dictionary<string, long>>();
}
