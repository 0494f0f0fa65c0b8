using System.IO;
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
    StringWriter output = new StringWriter();

    // Destroys the last test's objects, builds the scene with UDPReceive on a free port and runs its first frame.
    logicScript Scene()
    {
        foreach (var gameObject in Object.FindObjectsOfType<GameObject>(true))
        {
            Object.Destroy(gameObject);
        }
        Engine.Frame(0);
        System.Console.SetOut(output);
        var logic = Program.BuildScene();
        using (var probe = new UdpClient(0))
        {
            logic.udpReceive.port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }
        Engine.Frame(Step);
        return logic;
    }

    // Sends the datagram until the port holds it (the receiver binds after the first frame), then runs a frame.
    static void Send(string message, int port, System.Func<bool> received)
    {
        using var sender = new UdpClient();
        var bytes = Encoding.UTF8.GetBytes(message);
        Assert.True(SpinWait.SpinUntil(() =>
        {
            sender.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, port));
            return SpinWait.SpinUntil(received, 50);
        }, 5000));
        Engine.Frame(Step);
    }

    static void Send(logicScript logic, string message)
    {
        Send(message, logic.udpReceive.port, () => logic.udpReceive.data == message);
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
}
