/*
 * Tests the game end to end through the UnityEngine stubs. Each test builds a fresh scene with
 * Scene, or with Round, which also presses and releases play. It then feeds input through
 * Input.ReportKey or UDP datagrams to the scene's UDPReceive port, steps Engine.Frame by a
 * sixtieth of a second, and asserts on screens, score, bird motion, pipes and the console output
 * captured in a StringWriter. Send repeats a datagram until the receiver's state shows it.
 * PassPipe pins the bird at a pipe's height plus an offset: 0 lands in the pipe's trigger gap, and
 * 10 lands in a solid box.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine's stand-in holds one scene, so these tests run one at a time, in one class.
public class GameTests
{
    const float Step = 1f / 60;
    /// <summary>
    /// xUnit makes a new instance for each test, so each test's captured output starts empty.
    /// </summary>
    StringWriter output = new StringWriter();

    // Destroys the last test's objects, builds the scene with UDPReceive on a free port and runs its first frame.
    logicScript Scene()
    {
        // Destroy only marks objects; including inactive ones also clears the last test's prefab
        // and hidden screens.
        foreach (var gameObject in Object.FindObjectsOfType<GameObject>(true))
        {
            Object.Destroy(gameObject);
        }
        // This zero-length frame removes the marked objects and sends their scripts OnDestroy
        // while nothing moves; that output still goes to the previous writer.
        Engine.Frame(0);
        System.Console.SetOut(output);
        var logic = Program.BuildScene();
        // Binding to port 0 makes the system choose a free port; disposing the probe frees it for
        // UDPReceive.
        using (var probe = new UdpClient(0))
        {
            logic.udpReceive.port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }
        Engine.Frame(Step);
        return logic;
    }

    // Starts a round and lets go of play, as a player does.
    logicScript Round()
    {
        var logic = Scene();
        // Play is the second field, as in PlayStartsARound; this line presses it and the next lets
        // go.
        Send(logic, "False,True");
        Send(logic, "False,False");
        return logic;
    }

    // Sends the datagram until the port holds it (the receiver binds after the first frame), then runs a frame.
    static void Send(string message, int port, System.Func<bool> received)
    {
        using var sender = new UdpClient();
        var bytes = Encoding.UTF8.GetBytes(message);
        // Each try sends once and waits up to 50 ms; datagrams sent before the receiver binds are
        // lost, so tries repeat for up to 5 s before the assert fails.
        Assert.True(SpinWait.SpinUntil(() =>
        {
            sender.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, port));
            return SpinWait.SpinUntil(received, 50);
        }, 5000));
        Engine.Frame(Step);
    }

    static void Send(logicScript logic, string message)
    {
        // Because the check is equality, a message that data already holds passes at once.
        Send(message, logic.udpReceive.port, () => logic.udpReceive.data == message);
    }

    // Runs frames, checking after each that no pipe is in the scene.
    static void FramesWithoutPipes(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame(Step);
            Assert.Empty(Pipes());
        }
    }

    static void FramesUntil(System.Func<bool> done, int limit = 3000)
    {
        // done is checked before each frame; the default limit of 3000 frames is 50 s of game
        // time.
        for (int i = 0; i < limit && !done(); i++)
        {
            Engine.Frame(Step);
        }
        Assert.True(done());
    }

    static pipeMovementScript[] Pipes()
    {
        return Object.FindObjectsOfType<pipeMovementScript>();
    }

    // Holds the bird still at the next pipe's height plus offset until that pipe has passed it.
    static void PassPipe(logicScript logic, float offset)
    {
        pipeMovementScript pipe = null;
        FramesUntil(() =>
        {
            // ??= keeps the first pipe found right of x -3; until one spawns, the bird is held at
            // its start height 0.7.
            pipe ??= Pipes().FirstOrDefault(p => p.transform.position.x > -3);
            logic.bird.transform.position = new Vector3(-0.24f, pipe == null ? 0.7f : pipe.transform.position.y + offset, 0);
            logic.bird.myRigidbody.velocity = Vector2.up * 0;
            // The loop is done once that pipe is past x -3, left of the bird at -0.24.
            return pipe != null && pipe.transform.position.x < -3;
        });
    }

    // Console.Out writes under a lock on itself, from the receiving threads too.
    int Count(string line)
    {
        lock (System.Console.Out)
        {
            // Splitting gives one piece more than there are matches: "a b a" split on "a" gives 3
            // pieces, so the count is 2.
            return output.ToString().Split(line).Length - 1;
        }
    }

    [Fact]
    public void PlayStartsARound()
    {
        var logic = Scene();
        Send(logic, "False,True");
        Assert.True(logic.gameScreen.activeSelf);
        Assert.False(logic.titleScreen.activeSelf);
        Assert.Equal(logic.gravity, logic.bird.myRigidbody.gravityScale);
        Engine.Frame(Step);
        Assert.True(logic.bird.transform.position.y < 0.7f);
    }

    [Fact]
    public void SpaceAndUdpFlapTheBirdWhichTilts()
    {
        var logic = Round();
        var body = logic.bird.myRigidbody;
        Input.ReportKey(KeyCode.Space);
        Engine.Frame(Step);
        Assert.Equal(logic.bird.flapstrength, body.velocity.y);
        Engine.Frame(Step);
        Assert.Equal(0.15f, logic.bird.transform.rotation.z);
        FramesUntil(() => body.velocity.y < 0);
        Assert.Equal(-0.15f, logic.bird.transform.rotation.z);
        Send(logic, "True,False");
        Assert.Equal(logic.bird.flapstrength, body.velocity.y);
    }

    [Fact]
    public void PipesSpawnScrollAndLeavePastDeadZone()
    {
        var logic = Round();
        // 1015 frames, about 16.9 s, must pass with no pipe; then one must appear within 10 more
        // frames.
        FramesWithoutPipes(1015);
        FramesUntil(() => Pipes().Length > 0, 10);
        var pipe = Assert.Single(Pipes());
        Assert.InRange(pipe.transform.position.y, -7, 10);
        float x = pipe.transform.position.x;
        Engine.Frame(Step);
        // One frame must move the pipe left by movementSpeed/60, to 3 decimals.
        Assert.Equal(x - pipe.movementSpeed * Step, pipe.transform.position.x, 3);
        FramesUntil(() => Pipes().Length == 0);
        // A removed pipe's transform keeps its last x, which must lie between deadZone - 1 and
        // deadZone.
        Assert.InRange(pipe.transform.position.x, pipe.deadZone - 1, pipe.deadZone);
    }

    [Fact]
    public void PassingAPipeScores()
    {
        var logic = Round();
        PassPipe(logic, 0);
        Assert.Equal("1", logic.scoreText.text);
        Assert.Equal(1, Count("play Score sound"));
    }

    [Fact]
    public void HittingAPipeEndsTheRoundOnce()
    {
        var logic = Round();
        PassPipe(logic, 10);
        Assert.True(logic.gameOverScreen.activeSelf);
        // The bird touches the box for many frames, yet one sound is expected, because Engine only
        // sends a message when boxes begin to touch.
        Assert.Equal(1, Count("play Game over sound"));
        Input.ReportKey(KeyCode.Space);
        Engine.Frame(Step);
        Assert.True(logic.bird.myRigidbody.velocity.y < 0);
    }

    [Fact]
    public void PlayOnGameOverGoesBackToTheTitle()
    {
        var logic = Round();
        PassPipe(logic, 0);
        PassPipe(logic, 10);
        Send(logic, "False,True");
        Assert.True(logic.titleScreen.activeSelf);
        Assert.False(logic.gameScreen.activeSelf || logic.gameOverScreen.activeSelf);
        Assert.Equal("0", logic.scoreText.text);
        Assert.Equal(new Vector3(-0.24f, 0.7f, 0), logic.bird.transform.position);
        Assert.Equal(new Quaternion(0, 0, 0, 1), logic.bird.transform.rotation);
        Assert.Equal(Vector2.up * 0, logic.bird.myRigidbody.velocity);
        Assert.Empty(Pipes());
    }

    [Fact]
    public void BackgroundScrollsInARoundAndOnGameOverOnly()
    {
        // The title's first frame leaves it; the round's two frames move it.
        var logic = Round();
        Assert.Equal(-2 * logic.movementSpeed * Step, logic.B1.transform.position.x, 4);
        FramesUntil(() => logic.isGameOver);
        float x = logic.B2.transform.position.x;
        Engine.Frame(Step);
        Assert.Equal(x - logic.movementSpeed * Step, logic.B2.transform.position.x, 4);
    }

    [Fact]
    public void UdpReceiveKeepsAndPrintsTheLatestDatagram()
    {
        var logic = Scene();
        logic.udpReceive.printToConsole = true;
        Send("True,False", logic.udpReceive.port, () => Count("True,False\n") > 0);
        Send("False,False", logic.udpReceive.port, () => Count("False,False\n") > 0);
        Assert.Equal("False,False", logic.udpReceive.data);
    }

    [Fact]
    public void UdpReceiverLogsAndClosesWhenDestroyed()
    {
        var logic = Scene();
        Send("hello", 5000, () => Count("Received message: hello") > 0);
        Object.Destroy(logic.gameObject);
        Engine.Frame(Step);
        // Binding port 5000 again throws SocketException if the destroyed receiver still holds it,
        // which fails the test.
        new UdpClient(5000).Dispose();
    }

    [Fact]
    public void MissingOrCommalessDataReadsAsFalseAndTheTitleIgnoresFlaps()
    {
        var logic = Scene();
        Assert.Equal(("False", "False"), (logic.birdUpInput, logic.playMode));
        Send(logic, "True");
        Assert.Equal(("False", "False"), (logic.birdUpInput, logic.playMode));
        Send(logic, "True,False");
        Input.ReportKey(KeyCode.Space);
        Engine.Frame(Step);
        Assert.True(logic.titleScreen.activeSelf);
        Assert.Equal(0.7f, logic.bird.transform.position.y);
    }

    [Fact]
    public void DeadBirdNeitherScoresNorDiesAgain()
    {
        var logic = Round();
        FramesUntil(() => logic.isGameOver);
        // With no input, the bird falls until the round ends, between y -31 and -30.
        Assert.InRange(logic.bird.transform.position.y, -31, -30);
        PassPipe(logic, 0);
        PassPipe(logic, 10);
        Assert.Equal("0", logic.scoreText.text);
        Assert.Equal(0, Count("play Score sound"));
        Assert.Equal(1, Count("play Game over sound"));
    }

    [Fact]
    public void TitleSpawnsNoPipesAndHeldPlayRestartsThenLoads()
    {
        var logic = Scene();
        FramesWithoutPipes(1100);
        Send(logic, "False,True");
        FramesUntil(() => logic.isGameOver);
        // With play still held, the frame after game over shows the title, and the next frame
        // starts a round.
        Engine.Frame(Step);
        Assert.True(logic.titleScreen.activeSelf);
        Engine.Frame(Step);
        Assert.True(logic.gameScreen.activeSelf);
    }

    [Fact]
    public void BackgroundSegmentPastTheEdgeComesBackBehindTheOneAhead()
    {
        var logic = Scene();
        var segments = new[] { logic.B1, logic.B2, logic.B3 };
        for (int i = 0; i < 3; i++)
        {
            segments[i].transform.position = new Vector3(-131, 0, 0);
            Engine.Frame(Step);
            // For i 0, B1 must land at B3's x + 93; for i 1, B2 at B1's x + 93; for i 2, B3 at
            // B2's x + 93.
            Assert.Equal(segments[(i + 2) % 3].transform.position.x + 93, segments[i].transform.position.x);
        }
    }
}
