using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Spawns rocks, adds score, shows the game-over UI and stores the high score.
/// </summary>
public class GameController : MonoBehaviour
{
    public GameObject boulderGameObject;
    public Camera cam;
    public float spawnRate;
    public GameObject damselGameObject;
    public int score;
    public Text scoreText;
    public Text bulletText;
    public GameObject FinalScoreText;
    public GameObject RestartBtn;
    public GameObject MainMenuBtn;
    public GameObject bulletSprite;

    private GameObject boulderClone;
    private GameObject boulderClone2;
    private Vector3 camViewUpperCorner;
    private Vector3 targetScreenSize;
    private float maxScreenWidth;
    private float maxScreenHeight;
    private CollisionManager _collisionManager;
    private shooterController _shooterControllerScript;
    
    void Start()
    {
        //---Defines the Camera if deleted in the scene
        if (cam == null)
        {
            cam = Camera.main;
        }
        
        //---Defines the Height and Width of the Screen
        camViewUpperCorner = new Vector3(Screen.width, Screen.height, 0);
        // With the screen size as the point, this gives the world top-right corner. Rock spawn
        // positions are built from it.
        targetScreenSize = cam.ScreenToWorldPoint(camViewUpperCorner);
        maxScreenWidth = targetScreenSize.x;
        maxScreenHeight = targetScreenSize.y;
        
        //---Defines the Collision Monitor
        _collisionManager =  damselGameObject.GetComponent<CollisionManager>();

        //---Set the GameObject for Shooter Controller
        GameObject shooterGameObject = GameObject.Find("shooter");
        _shooterControllerScript = shooterGameObject.GetComponent<shooterController>();
        
        //---Set the Player Score
        score = 0;
        
        //---Set to Initial State of the Game Over UI Modal
        MainMenuBtn.SetActive(false);
        FinalScoreText.SetActive(false);
        RestartBtn.SetActive(false);

        
        // The spawn loop is the only path to endGame.
        StartCoroutine(spawnRocks());
    }

    /// <summary>
    /// Text is refreshed every physics step, not every frame.
    /// </summary>
    void FixedUpdate()
    {
        updateText();
    }

    /// <summary>
    /// Each wave drops one rock in the right half, 1 or 2 units above the top (the int Range
    /// excludes the max). A second rock spawns above the damsel, 3 to 5 units up, so it arrives
    /// later.
    /// </summary>
    IEnumerator spawnRocks()
    {
        // Gives a 2 s grace period before the first rocks.
        yield return new WaitForSeconds(2);

        //---While the Damsel is alive, continue spawning rock
        while (_collisionManager.isDead == false)
        {
            //---Random Dialog
            if (Random.Range(0, 2) == 1)
            {
                // The Canvas under the damsel holds her dialog. It shows on about half the waves.
                damselGameObject.GetComponentInChildren<Canvas>().enabled = false;
            }
            else
            {
                damselGameObject.GetComponentInChildren<Canvas>().enabled = true;
            }
            //---Standard Rock spawning the right half of the Screen
            boulderClone = Instantiate(boulderGameObject, new Vector3(
                Random.Range(maxScreenWidth / 2 + 1f, maxScreenWidth - 1f), maxScreenHeight + Random.Range(1, 3), 0),
                Quaternion.identity);
            
            //---Additional Rock appearing closer to the Damsel
            boulderClone2 = Instantiate(boulderGameObject, new Vector3(damselGameObject.GetComponent<Transform>().position.x,
                maxScreenHeight + Random.Range(3, 6), 0), Quaternion.identity);
            
            // Surviving a wave is worth 1 point, against 100 for each broken rock.
            score++;
            // isDead is read only after this wait, so the game-over screen can appear up to
            // spawnRate seconds after the last life is lost.
            yield return new WaitForSeconds(spawnRate);
        } 
        
        endGame();
    }

    void endGame()
    {
        //---Display Game Over modal 
        MainMenuBtn.SetActive(true);
        FinalScoreText.SetActive(true);
        RestartBtn.SetActive(true);
        scoreText.gameObject.SetActive(false);
        bulletText.gameObject.SetActive(false);
        bulletSprite.SetActive(false);

        //---Set the Final Score to be displayed 
        FinalScoreText.GetComponent<Text>().text = "Final Score: " + score;
        
        //---Set the Hi-Score with Final Score 
        if (!PlayerPrefs.HasKey("highscore") || score > PlayerPrefs.GetInt("highscore"))
        {
            // Written only when no value exists or the new score is larger, so the first finished
            // game always records.
            PlayerPrefs.SetInt("highscore", score);
        }
        
        //---Set the Damsel to Have a Dialog
        damselGameObject.GetComponentInChildren<Canvas>().enabled = true;
        // Relies on the first Text under the damsel's Canvas being the dialog line.
        damselGameObject.GetComponentInChildren<Canvas>().GetComponentInChildren<Text>().text = "~OUCH";
    }

    void updateText()
    {
        scoreText.text = "Score: " + score;
        bulletText.text = "X: " + _shooterControllerScript.ammoAmount;
    }
    
}
