/*
 * Builds the scene the game's scripts run in and drives it at 60 frames a second. BuildScene
 * creates the objects and components and stores their references in the logicScript it returns.
 * Main and the tests reach the screens, score, bird and background through that object. Main loops
 * forever: it waits for each frame's slot, forwards the space bar to Input, advances Engine.Frame
 * by a fixed sixtieth of a second and prints a status line every 30 frames.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

// Does the editor's part: builds the scene that the scripts expect and runs its frames.
public static class Program
{
    public static logicScript BuildScene()
    {
        var logicObject = new GameObject("Logic") { tag = "Logic" };
        var logic = logicObject.AddComponent<logicScript>();
        logic.udpReceive = logicObject.AddComponent<UDPReceive>();
        logicObject.AddComponent<UDPReceiver>();
        logic.scoreText = new GameObject("Score").AddComponent<Text>();
        logic.scoreText.text = "0";
        logic.scoreUpSFX = new GameObject("Score sound").AddComponent<AudioSource>();
        logic.gameOverSFX = new GameObject("Game over sound").AddComponent<AudioSource>();
        logic.titleScreen = new GameObject("Title screen");
        logic.gameScreen = new GameObject("Game screen");
        logic.gameScreen.SetActive(false);
        logic.gameOverScreen = new GameObject("Game over screen");
        logic.gameOverScreen.SetActive(false);
        logic.B1 = Place(new GameObject("B1"), 0, 0);
        logic.B2 = Place(new GameObject("B2"), 93, 0);
        logic.B3 = Place(new GameObject("B3"), 186, 0);

        var bird = Place(new GameObject("Bird") { layer = 3 }, -0.24f, 0.7f);
        logic.bird = bird.AddComponent<birdScript>();
        logic.bird.myRigidbody = bird.AddComponent<Rigidbody2D>();
        bird.AddComponent<Collider2D>();

        // The prefab stays inactive, out of the scene, as Unity keeps an asset.
        var pipe = new GameObject("Pipe");
        // While inactive, the prefab is skipped by FindObjectsOfType, so it gets no Start, Update
        // or collisions; copies made by Object.Instantiate still start active.
        pipe.SetActive(false);
        pipe.AddComponent<pipeMovementScript>();
        pipe.AddComponent<pipeMidColission>();
        // All three boxes are 2 wide: the solid ones span y 4 to 44 and -44 to -4 around the pipe,
        // and the 8 tall trigger fills the gap from -4 to 4.
        AddBox(pipe, 24, 40, false);
        AddBox(pipe, -24, 40, false);
        AddBox(pipe, 0, 8, true);
        Place(new GameObject("Pipe spawner"), 40, 0).AddComponent<pipeSpawn>().pipe = pipe;
        return logic;
    }

    static GameObject Place(GameObject gameObject, float x, float y)
    {
        gameObject.transform.position = new Vector3(x, y, 0);
        return gameObject;
    }

    static void AddBox(GameObject gameObject, float y, float height, bool isTrigger)
    {
        var box = gameObject.AddComponent<Collider2D>();
        box.offset = new Vector2(0, y);
        box.size = new Vector2(2, height);
        box.isTrigger = isTrigger;
    }

    public static void Main()
    {
        var logic = BuildScene();
        var clock = Stopwatch.StartNew();
        for (int frame = 0; ; frame++)
        {
            // Frame 3 is due at 50 ms, so with 42 ms elapsed it sleeps 8; when the loop is behind,
            // the wait clamps to 0. The long keeps frame*1000 from overflowing int.
            Thread.Sleep((int)Math.Max(0, frame * 1000L / 60 - clock.ElapsedMilliseconds));
            // Console.KeyAvailable throws on redirected input, hence the check; every pending key
            // is drained, and several spaces in one frame make one press.
            while (!Console.IsInputRedirected && Console.KeyAvailable)
            {
                if (Console.ReadKey(true).Key == ConsoleKey.Spacebar)
                {
                    Input.ReportKey(KeyCode.Space);
                }
            }
            Engine.Frame(1f / 60);

            // This line is the stand-in's only drawing.
            if (frame % 30 == 0)
            {
                string screen = logic.gameOverScreen.activeSelf ? "game over" : logic.gameScreen.activeSelf ? "game" : "title";
                var pipes = UnityEngine.Object.FindObjectsOfType<pipeMovementScript>().Select(p => $"({p.transform.position.x:0.0}, {p.transform.position.y:0.0})");
                Console.WriteLine($"{screen}  score {logic.scoreText.text}  bird y {logic.bird.transform.position.y:0.0}  pipes {string.Join(" ", pipes)}");
            }
        }
    }
}
