/*
 * Waits two seconds after starting, then loads the scene named "Menu".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    private void Start()
    {
        Invoke("StartMenu", 2f);
    }

    void StartMenu()
    {
        SceneManager.LoadScene("Menu");
    }
}
