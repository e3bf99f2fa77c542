/*
 * Keeps the most recently woken instance in a static field so scripts can change scenes through
 * it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SISceneLoader : MonoBehaviour
{
    public static SISceneLoader instance;

    void Awake()
    {
        instance = this;
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
