/*
 * Resolves a bullet's trigger hits: at the right wall it falls away, and on a rock it plays a
 * sound, removes the rock, adds 100 to the score, refunds one round and briefly shows a broken
 * rock.
 */
using UnityEngine;

public class bulletController : MonoBehaviour
{
    public GameObject brokenRock;
    public AudioClip breakRockClip;
    private GameObject brokenRockClone;
    
    private GameController _gameControllerScript;
    private shooterController _shooterControllerScript;
    
    void Start()
    {
        // The objects named GameController and shooter must exist in the scene; Find returns null
        // otherwise and the GetComponent calls below throw.
        GameObject gameControllerGameObject = GameObject.Find("GameController");
        GameObject shooterGameObject = GameObject.Find("shooter");
        
        _gameControllerScript = gameControllerGameObject.GetComponent<GameController>();
        _shooterControllerScript = shooterGameObject.GetComponent<shooterController>();
    }
    
    void Update()
    {
        
    }
    
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("wallRight") && this.CompareTag("bullet"))
        {
            this.GetComponent<Rigidbody2D>().velocity = new Vector2(-2f , 0);
            this.GetComponent<Rigidbody2D>().gravityScale = 2;
            // Turning off the collider stops later triggers, so a falling bullet can no longer
            // break rocks.
            this.GetComponent<Collider2D>().enabled = false;
        }
        else if (other.CompareTag("rock") && this.CompareTag("bullet"))
        {
            this.GetComponent<AudioSource>().PlayOneShot(breakRockClip);
            breakRock(other);
        }
    }
    
    void breakRock(Collider2D other)
    {
        //---SAVE position of Destroyed Rock
        Vector3 position = other.transform.position;
        
        //---Destroy the Rock
        Destroy(other.gameObject);
        
        //---UPDATE the score
        _gameControllerScript.score += 100;
        
        //---UPDATE the Ammo
        _shooterControllerScript.ammoAmount++;
        
        //---INSTANTIATE a Broken Version at the same position, but stays very briefly
        brokenRockClone = Instantiate(brokenRock, position, new Quaternion());
        // The debris clone lives for 0.5 seconds; the field keeps only the latest clone.
        Destroy(brokenRockClone, 0.5f);
    }
}
