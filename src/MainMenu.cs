/*
 * Resets game time on start, opens the credits window if it exists and is not already showing, and
 * fades the music out before loading the World scene.
 */
using System.Collections;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    
    [SerializeField] private GameObject creditsWindow;

    private void Start()
    {
        Time.timeScale = 1;
    }

    public void StartGame()
    {
        StartCoroutine(DecreaseVolumeAndStartGame());
    }

    public void Credits()
    {
        if (creditsWindow != null && !creditsWindow.activeInHierarchy)
        {
            creditsWindow.SetActive(true);
        }
    }

    private IEnumerator DecreaseVolumeAndStartGame()
    {
        // Lowers the volume by 0.05 each frame until it is no longer above zero, which takes about
        // 20 frames from full volume, then loads World.
        do
        {
            audioSource.volume -= 0.05f;
            yield return null;
        } while (audioSource.volume > 0);
        
        SceneLoader.Instance.LoadScene("World");
    }
}
