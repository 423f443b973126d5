/*
 * Fills one leaderboard row with the rank, username and score. The rank panel is tinted yellow,
 * grey or brown for ranks 1 to 3, and white for every other rank.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardScore : MonoBehaviour
{
    [SerializeField] private Image rankPanelImage;
    [SerializeField] private Text rankLabel;
    [SerializeField] private Text usernameLabel;
    [SerializeField] private Text scoreLabel;
    
    public void SetData(int rank, long score, string username)
    {
        var color = Color.white;
        if (rank == 1)
            color = new Color32(255, 237, 0, 255);
        else if (rank == 2)
            color = new Color32(135, 135, 135, 255);
        else if (rank == 3)
            color = new Color32(129, 60, 7, 255);
            
        rankPanelImage.color = color;
        rankLabel.text = rank.ToString();
        usernameLabel.text = username;
        scoreLabel.text = score.ToString();
    }
}
