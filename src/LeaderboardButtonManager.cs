/*
 * Shows the leaderboard window on pointer press, and skips the call when the window is already
 * active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LeaderboardButtonManager : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private GameObject leaderboardWindow;
    
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!leaderboardWindow.activeInHierarchy)
        {
            leaderboardWindow.SetActive(true);
        }
    }
}
