using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton that loads scenes by name. A duplicate instance destroys itself in Awake.
/// </summary>
public class SceneLoader : MonoBehaviour
{
    public static SceneLoader Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
