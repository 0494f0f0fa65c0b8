/*
 * Holds the game state that the bird, pipe and spawner scripts share. Each frame, Update splits
 * udpReceive.data on commas, reading the first field as the flap flag and the second as the play
 * flag. A "True" play flag moves the game from the title to playing through loadGame, or from game
 * over back to the title through restartGame. The bird calls gameOver. The flags restartGameLoop,
 * gameLoaded and isGameOver encode the three states, and pipes and the spawner read
 * restartGameLoop. Three background tiles scroll left and wrap around.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class logicScript : MonoBehaviour
{
    public int playerScore;
    public Text scoreText;
    public GameObject gameOverScreen;
    public GameObject gameScreen;
    public GameObject titleScreen;
    public float gravity = 2f;
    public birdScript bird;
    public AudioSource scoreUpSFX;
    public AudioSource gameOverSFX;
    public bool gameActive;
    public UDPReceive udpReceive;
    public string birdUpInput;
    public string playMode;
    public bool gameLoaded;
    public float movementSpeed = 5f;
    public bool restartGameLoop;
    public bool isGameOver;
    public GameObject B1;
    public GameObject B2;
    public GameObject B3;
    private float backgroundSpanLoc;
    private int backgroundMov;

    [ContextMenu("Increase Score")]
    // Start is called before the first frame update
    void Start()
    {
        restartGameLoop = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Decode received data
        try
        {
            // For example, "True,False" sets birdUpInput to "True" and playMode to "False". Null
            // data, which is the case before any packet arrives, or a message without a comma
            // throws an exception that the catch turns into "False" for both.
            string[] rdata = udpReceive.data.Split(',');
            // After death, birdUpInput keeps its last value.
            if (bird.birdIsAlive)
            {
                birdUpInput = rdata[0];
            }
            playMode = rdata[1];
        }
        catch
        {
            if (bird.birdIsAlive)
            {
                birdUpInput = "False";
            }
            playMode = "False";
        }

        if (restartGameLoop)
        {
            if (playMode == "True")
            {
                loadGame();
            }
        }

        // Because restartGame sets restartGameLoop, a play flag that is still "True" on the next
        // frame immediately starts a new round.
        if (isGameOver)
        {
            if (playMode == "True")
            {
                restartGame();
            }
        }

        // The backgrounds scroll while playing or after game over, but not on the title screen.
        if (gameLoaded || isGameOver)
        {
            B1.transform.position += Vector3.left * movementSpeed * Time.deltaTime;
            B2.transform.position += Vector3.left * movementSpeed * Time.deltaTime;
            B3.transform.position += Vector3.left * movementSpeed * Time.deltaTime;
        }

        // A tile that passes x = -130 is placed 93 units to the right of the tile it follows in
        // the cycle. For example, B3 at -40 puts B1 at 53.
        if (B1.transform.position.x < -130)
        {
            backgroundSpanLoc = B3.transform.position.x + 93;
            B1.transform.position = new Vector3(backgroundSpanLoc, 0, 0);
        }

        if (B2.transform.position.x < -130)
        {
            backgroundSpanLoc = B1.transform.position.x + 93;
            B2.transform.position = new Vector3(backgroundSpanLoc, 0, 0);
        }

        if (B3.transform.position.x < -130)
        {
            backgroundSpanLoc = B2.transform.position.x + 93;
            B3.transform.position = new Vector3(backgroundSpanLoc, 0, 0);
        }
    }

    public void addScore(int scoreToAdd)
    {
        // Points that arrive after death are ignored.
        if (bird.birdIsAlive)
        {
            playerScore += scoreToAdd;
            scoreText.text = playerScore.ToString();
            scoreUpSFX.Play();
        }
    }

    public void restartGame()
    {
        // Returns the bird to its start pose with gravity off, and shows only the title screen.
        bird.myRigidbody.transform.position = new Vector3(-0.24f, 0.7f, 0);
        bird.myRigidbody.transform.rotation = new Quaternion(0, 0, 0, 1);
        playerScore = 0;
        scoreText.text = playerScore.ToString();

        bird.myRigidbody.gravityScale = 0;
        bird.myRigidbody.velocity = Vector2.up * 0;

        gameLoaded = false;
        isGameOver = false;
        restartGameLoop = true;

        gameOverScreen.SetActive(false);
        gameScreen.SetActive(false);
        titleScreen.SetActive(true);
    }

    public void gameOver()
    {
        // Sets birdIsAlive itself, so scoring and flap input stop even for callers that do not set
        // it.
        bird.birdIsAlive = false;

        restartGameLoop = false;
        gameLoaded = false;
        isGameOver = true;

        gameOverScreen.SetActive(true);
        gameOverSFX.Play();
    }

    public void loadGame()
    {
        restartGameLoop = false;
        gameLoaded = true;
        isGameOver = false;

        gameScreen.SetActive(true);
        titleScreen.SetActive(false);

        bird.birdIsAlive = true;
        // Turns gravity on, starting the fall that flaps counter.
        bird.myRigidbody.gravityScale = gravity;
    }
}
