using UnityEngine;

/// <summary>
/// Persistent singleton over the Google Play games plugin: it loads the leaderboards when it becomes
/// the instance and sends scores to the leaderboard that LeaderboardWindow shows.
/// </summary>
public class PlayServicesManager : MonoBehaviour
{
    public const string LeaderboardId = "YOUR_LEADERBOARD_ID";

    public static PlayServicesManager Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            GooglePlayManager.Instance.LoadLeaderBoards();
        }
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    public void SendToLeaderboard(int score)
    {
        GooglePlayManager.Instance.SubmitScoreById(LeaderboardId, score);
    }
}
