using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//---This handles the Button Functionality for any of the Buttons available in the game
public class GameFunctions : MonoBehaviour

{
    public Text hiscore;
    
    void Start()
    {
        // Only scenes that show the high score assign this field. Elsewhere it is null and the
        // lookup is skipped.
        if (hiscore != null)
        {
            int recordedHiScore = 0;

            if (PlayerPrefs.HasKey("highscore"))
            {
                // Reads the same "highscore" key GameController writes. The label shows 0 until a
                // game has ended.
                recordedHiScore = PlayerPrefs.GetInt("highscore");
            }
            
            hiscore.text = "hi-score: " + recordedHiScore;
        }
    }
    
    //---Go to Start the Game
    public void StartGame()
    {
        // Scene names must match scenes in the build settings exactly, or loading fails.
        SceneManager.LoadScene("main_scene");
    }
    
    //---Go to HelpMenu
    public void HelpMenu()
    {
        SceneManager.LoadScene("help_menu");
    }
    
    //---Go Back to the Game from Help Menu
    public void RestartGame()
    {
        // Loads the same scene as StartGame. A fresh load resets score, lives and ammo to their
        // scene values.
        SceneManager.LoadScene("main_scene");
    }
    
    //---Go Back to the Start Menu
    public void MainMenu()
    {
        SceneManager.LoadScene("main_menu");
    }
    
    //---Go to the Credit Scene
    public void CreditMenu()
    {
        SceneManager.LoadScene("credit_menu");
    }
    
    //---Exit the Game
    public void ExitApp()
    {
        Application.Quit();
    }
}
