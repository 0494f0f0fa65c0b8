/*
 * Logs every UTF-8 UDP message arriving on the port, using the asynchronous
 * BeginReceive/EndReceive pattern instead of a dedicated thread.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

public class UDPReceiver : MonoBehaviour
{
    public int port = 5000;
    private UdpClient client;

    void Start()
    {
        client = new UdpClient(port);
        client.BeginReceive(ReceiveCallback, null);
    }

    void ReceiveCallback(System.IAsyncResult result)
    {
        IPEndPoint endpoint = new IPEndPoint(IPAddress.Any, 0);
        byte[] receivedBytes = client.EndReceive(result, ref endpoint);
        string receivedMessage = Encoding.UTF8.GetString(receivedBytes);
        Debug.Log("Received message: " + receivedMessage);
        // Re-arming here keeps it listening; without this line only the first message would be
        // logged.
        client.BeginReceive(ReceiveCallback, null);
    }

    void OnDestroy()
    {
        client.Close();
    }
}
