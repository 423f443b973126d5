using UnityEngine;

/// <summary>
/// Opens the world map's hero window.
/// </summary>
public class WorldManager : MonoBehaviour
{
    [SerializeField] private GameObject heroWindow;

    public void ShowHeroWindow()
    {
        heroWindow.SetActive(true);
    }
}
