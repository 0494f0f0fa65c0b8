/*
 * Listens for UDP packets on a background thread and keeps the UTF-8 text of the latest one in the
 * public data field, which other components poll. Start launches the thread, and ReceiveData binds
 * the port and then blocks in Receive once per packet.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class UDPReceive : MonoBehaviour
{
    private Thread receiveThread;
    private UdpClient client;
    public int port = 9999; // Choose a port number that you're using for receiving data
    public bool startRecieving = true;
    public bool printToConsole = false;
    public string data;

    void Start()
    {
        receiveThread = new Thread(new ThreadStart(ReceiveData));
        // Marked as background so the blocking receive loop does not keep the process alive.
        receiveThread.IsBackground = true;
        receiveThread.Start();
    }

    private void ReceiveData()
    {
        client = new UdpClient(port);
        while (startRecieving)
        {
            try
            {
                IPEndPoint anyIP = new IPEndPoint(IPAddress.Any, 0);
                byte[] dataByte = client.Receive(ref anyIP);
                // Each packet overwrites data, so only the most recent message is kept and there
                // is no queue.
                data = Encoding.UTF8.GetString(dataByte);

                if (printToConsole)
                {
                    print(data);
                }
            }
            catch (Exception err)
            {
                print(err.ToString());
            }
        }
    }
}
