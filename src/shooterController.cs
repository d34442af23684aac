using UnityEngine;

/// <summary>
/// Click to shoot, with a 0.2 s cooldown and a limited ammo count.
/// </summary>
public class shooterController : MonoBehaviour
{
    public float jumpPower;
    public GameObject bulletGameObject;
    public float bulletSpeed;
    /// <summary>
    /// Lowered by one per shot and raised by one per broken rock. Shots fire only while it is above
    /// 0.
    /// </summary>
    public int ammoAmount;
    public AudioClip shotClip;
    public AudioClip emptyClipClip;
    
    private Rigidbody2D rbShooter;
    private Animator shooterAnimator;
    private bool isJumping;
    private GameObject bulletClone;
    private float timeSinceLastBullet;
    private bool isClicked;

    //---Check Jumping Status
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("ground") && this.CompareTag("shooter"))
        {
            isJumping = false;
        }
    }
    
    void Start()
    {
        rbShooter = GetComponent<Rigidbody2D>();
        shooterAnimator = GetComponent<Animator>();
    }

    //---Keep the click for the next physics step, as a frame may pass without one
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            isClicked = true;
        }
    }

    void FixedUpdate()
    {
        //---Always have the shooting pose OFF
        shooterAnimator.SetBool("isShooting", false);
        
        //---Handle Input Button/Mouse click
        if (isClicked && !isJumping)
        {
            //---Save the Mouse position on the Screen
            Vector3 screenVector = Input.mousePosition;
            //---Convert to World-point
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(screenVector);
            // Z is zeroed so the shooter stays on the 2D plane.
            mousePosition.z = 0f;
            
            //---Bullet shooting if Mouse is within the vertical height of the game
            if (mousePosition.y > -2.5f)
            {
                // The timer starts at 0, so no shot fires in the first 0.2 s of play.
                if (timeSinceLastBullet > 0.2f)
                {
                    //---Turn On shooting Animation for Handgun
                    shooterAnimator.SetBool("isShooting", true);
                    
                    //---Set the Player Movement to X-axis
                    GetComponent<Transform>().position = mousePosition;
                    // The previous line moves to the cursor, and this one pins x at -7, so only
                    // the height follows the click. Clicks at or below -2.5 fire without moving.
                    GetComponent<Transform>().position = new Vector3(-7f, this.GetComponent<Transform>().position.y, 0);
                    
                    //---Shooting
                    if (ammoAmount > 0)
                    {
                        spawnBullet();
                    }
                    else
                    {
                        //---Play Empty Magazine sound
                        GetComponent<AudioSource>().PlayOneShot(emptyClipClip);
                    }
                    
                    // Reset even on an empty click, so the click sound also obeys the cooldown.
                    timeSinceLastBullet = 0;
                }
            }
            else
            {
                if (timeSinceLastBullet > 0.2f)
                {
                    //---Turn On shooting Animation for Handgun
                    shooterAnimator.SetBool("isShooting", true);
                    
                    //---Shooting
                    if (ammoAmount > 0)
                    {
                        spawnBullet();
                    }else
                    {
                        //---Play Empty Magazine sound
                        GetComponent<AudioSource>().PlayOneShot(emptyClipClip);
                    }
                    
                    timeSinceLastBullet = 0;
                }
            }
        }
        isClicked = false;
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the timer counts physics
        // time.
        timeSinceLastBullet += Time.deltaTime;
    }

    /// <summary>
    /// The bullet appears 0.2 units right of the shooter and is removed after 2 s. Its speed is
    /// bulletSpeed times the fixed step, so bulletSpeed 500 with a 0.02 s step gives 10 units/s.
    /// Callers check ammo before calling.
    /// </summary>
    void spawnBullet()
    {
        //---Play Gun Shooting sound
        GetComponent<AudioSource>().PlayOneShot(shotClip);
        
        //---Define spawn point a bit ahead of the Player's hand
        Vector3 spawnPoint = new Vector3(this.GetComponent<Transform>().position.x + 0.2f, 
            this.GetComponent<Transform>().position.y, 0);
        
        //---Spawn Bullet
        bulletClone = Instantiate(bulletGameObject, spawnPoint, new Quaternion());
        
        //---Destroy the Bullet in 2 seconds if not used
        Destroy(bulletClone, 2f);

        //---Bullet Velocity
        bulletClone.GetComponent<Rigidbody2D>().velocity = new Vector3(bulletSpeed * Time.deltaTime, 0, 0);
        
        //---Reduce the Ammo Amount
        ammoAmount--;
    }
}
