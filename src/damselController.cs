using UnityEngine;
using UnityEngine.Serialization;

public class damselController : MonoBehaviour
{
    public Camera cam;
    public float damselSpeed;
    public int lives = 3;

    private Vector3 upperCameraCorner;
    private Vector3 targetScreenSize;
    private float maxScreenWidth;
    private int randNum;
    private float randNumWalkTime;
    private float timeElapsed;
    private bool isAlreadyMoving;
    
    void Start()
    {
        //---Defines the Camera if deleted in the scene
        if (cam == null)
        {
            cam = Camera.main;
        }
        
        //---Defines the Widths and Heights elements
        upperCameraCorner = new Vector3(Screen.width, Screen.height, 0);
        // Gives the world x of the screen's right edge. Walking is kept between half of it plus
        // 0.2 and it minus 1.
        targetScreenSize = cam.ScreenToWorldPoint(upperCameraCorner);
        maxScreenWidth = targetScreenSize.x;
        
        //---Collision Detector
        isAlreadyMoving = false;
        
        //---Defines Random Elements 
        randNum = Random.Range(0, 2);
        randNumWalkTime = Random.Range(0.5f, 1f);
    }
    
    
    /// <summary>
    /// Random.Range with ints excludes the max, so randNum is 0 or 1. A new direction and a walk
    /// time of 0.5 to 1 s are drawn after each window.
    /// </summary>
    void Update()
    {
        //---Handles damsel walking fluctuation
        if (timeElapsed < randNumWalkTime)
        {
            isAlreadyMoving = true;
            
            // randNum 1 walks right and 0 walks left. Each branch sets velocity only while she is
            // inside its limit; past it she stands, so she stays between the limits.
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
            if (randNum == 1 && transform.position.x <= maxScreenWidth - 1)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(damselSpeed, 0);
                GetComponent<SpriteRenderer>().flipX = false;
                // The collider offset is mirrored with the sprite flip so the hit box follows the
                // direction she faces.
                GetComponent<Collider2D>().offset = new Vector2(0.05f, GetComponent<Collider2D>().offset.y);
            }
            if (randNum == 0 && transform.position.x >= maxScreenWidth/2 + 0.2f)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(-1f * damselSpeed, 0);
                GetComponent<SpriteRenderer>().flipX = true;
                GetComponent<Collider2D>().offset = new Vector2(-0.05f, GetComponent<Collider2D>().offset.y);
            }

            timeElapsed += Time.deltaTime;
        }
        else
        {   
            isAlreadyMoving = false;
            timeElapsed = 0;
            randNum = Random.Range(0, 2);
            randNumWalkTime = Random.Range(0.5f, 1f);
        }
        
    }
}
