using DG.Tweening;
using UnityEngine;

/// <summary>
/// Attached to both the ground and the damsel. The tag of this object decides which branch runs.
/// </summary>
public class CollisionManager : MonoBehaviour
{
    
    public GameObject brokenRock;
    public GameObject damselGameObject;
    /// <summary>
    /// Polled by the GameController spawn loop. Setting it stops spawning and leads to the
    /// game-over screen.
    /// </summary>
    public bool isDead;

    private GameObject brokenRockClone;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("rock") && this.CompareTag("ground"))
        {
            breakRock(other);
        } 
        else if (other.CompareTag("rock") && this.CompareTag("damsel"))
        {
            //Check that you are hitting by the head
            if (other.bounds.center.y > damselGameObject.GetComponent<Collider2D>().bounds.center.y)
            {
                //Blink 2 times Color Change and lose a Life
                damselGameObject.GetComponent<SpriteRenderer>().DOBlendableColor(Color.red, 0.2f).SetLoops(2, LoopType.Yoyo);
                // The check is == 0, so with lives at 3 the third head hit ends the game.
                damselGameObject.GetComponent<damselController>().lives--;
                
                //If she runs out of Lives
                if (damselGameObject.GetComponent<damselController>().lives == 0)
                {
                    // In this branch this object is the damsel, so the freeze and animator steps
                    // act on her. The y of -2.5 matches the lowest click height the shooter moves
                    // to.
                    print("HIT ON HEAD");
                    //1- Move the Damsel on the ground
                    damselGameObject.GetComponent<Transform>().position = new Vector3(this.GetComponent<Transform>().position.x, -2.5f, 0);
                        
                    //2- Freeze the Transform Constraints
                    this.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
                        
                    //3- Disable the Damsel Animator
                    this.GetComponent<Animator>().enabled = false;

                    //4- Set the Game Over BOOL to true
                    isDead = true;
                }
            }
        }
    }

    /// <summary>
    /// Ground hits break a rock without giving score or ammo. Only bullets reward the player.
    /// </summary>
    void breakRock(Collider2D other)
    {
        //---SAVE position of Destroyed Rock
        Vector3 position = other.transform.position;
        
        //---Destroy the Rock
        Destroy(other.gameObject);
        
        
        //---INSTANTIATE a Broken Version at the same position, but stays very briefly
        brokenRockClone = Instantiate(brokenRock, position, new Quaternion());
        Destroy(brokenRockClone, 0.5f);
        
    }
    
}
