/*
 * Menu button handlers: load the scene named MainScene, or quit the application.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public void startGame() {
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainScene");
    }

    public void quitGame() {
        Debug.Log("Quit!");
        Application.Quit();
    }
}
