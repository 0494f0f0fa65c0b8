/*
 * Controls the player bird. While logicScript reports a loaded round that is not over, a Space
 * press or a "True" flap flag taken from UDP input sets an upward velocity. Falling below y = -30
 * ends the game, and so does any collision that happens before the game is over. The sprite tilts
 * according to whether it rose or fell since the previous frame.
 */
using UnityEngine;

public class birdScript : MonoBehaviour
{
    public Rigidbody2D myRigidbody;
    public float flapstrength = 10;
    public logicScript logic;
    public bool birdIsAlive = true;
    private float pYpos;

    // Start is called before the first frame update
    void Start()
    {
        logic = GameObject.FindGameObjectWithTag("Logic").GetComponent<logicScript>();
        // Gravity stays off until logicScript.loadGame applies its gravity value, so the bird
        // hangs still on the title screen.
        myRigidbody.gravityScale = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // Small fixed tilts: nose up while rising, nose down while falling.
        Quaternion cwRotation = new Quaternion(0, 0, 0.15f, 1);
        Quaternion ccwRotation = new Quaternion(0, 0, -0.15f, 1);
        if (!logic.gameActive && logic.gameLoaded && !logic.isGameOver)
        {
            if (Input.GetKeyDown(KeyCode.Space) && birdIsAlive)
            {
                myRigidbody.velocity = Vector2.up * flapstrength;
            }
            else
            {
                // The string compare matches the first comma-separated field that logicScript
                // parses from the UDP text.
                if ((logic.birdUpInput == "True") && birdIsAlive)
                {
                    myRigidbody.velocity = Vector2.up * flapstrength;
                }
            }

            if (transform.position.y < -30)
            {
                birdIsAlive = false;
                myRigidbody.gravityScale = 0;
                myRigidbody.velocity = Vector2.up * 0;
                logic.gameOver();
            }

            // pYpos holds last frame's height. When the height is unchanged, neither branch runs
            // and the current tilt stays.
            if (myRigidbody.transform.position.y > pYpos)
            {
                myRigidbody.transform.rotation = cwRotation;
            }

            if (myRigidbody.transform.position.y < pYpos)
            {
                myRigidbody.transform.rotation = ccwRotation;
            }

            pYpos = myRigidbody.transform.position.y;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!logic.isGameOver)
        {
            birdIsAlive = false;
            logic.gameOver();
        }
    }
}
