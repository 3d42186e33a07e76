using System;
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Static TCP listener. A client's slot number in `clients` is its player index everywhere else.
/// </summary>
public class ServerTCP : MonoBehaviour
{
    public const int MAX_PLAYERS = 100;

    public static Socket serverSocket = new Socket(
           AddressFamily.InterNetwork,
           SocketType.Stream,
           ProtocolType.Tcp
   );

    public static int serverPort;

    private static byte[] buffer = new byte[1024];

    /// <summary>
    /// Sized to match MAX_PLAYERS.
    /// </summary>
    public static Client[] clients = new Client[MAX_PLAYERS];

    /// <summary>
    /// Call once. Every slot gets an empty Client before accepting, so later code can read .socket
    /// directly. The static socket is bound here.
    /// </summary>
    public static void SetupServer(int serverPort)
    {
        ServerTCP.serverPort = serverPort;

        for (int i = 0; i < MAX_PLAYERS; i++)
        {
            clients[i] = new Client();
        }

        serverSocket.Bind(new IPEndPoint(IPAddress.Any, serverPort));
        serverSocket.Listen(MAX_PLAYERS);
        serverSocket.BeginAccept(new AsyncCallback(AcceptCallback), null);
    }

    /// <summary>
    /// Runs on a thread-pool thread. Accepting is re-armed first so later connections queue while
    /// this one is placed in the first slot with a null socket. Closed clients keep their socket,
    /// so their slots are not reused, and a connection that finds no slot is closed.
    /// </summary>
    private static void AcceptCallback(IAsyncResult ar)
    {
        Socket socket = serverSocket.EndAccept(ar);

        serverSocket.BeginAccept(new AsyncCallback(AcceptCallback), null);



        // Two callbacks can run at once; the lock keeps them from taking the same slot.
        lock (clients)
        {
            for (int i = 0; i < MAX_PLAYERS; i++)
            {
                if (clients[i].socket == null)
                {
                    clients[i].socket = socket;
                    clients[i].index = i;
                    clients[i].ip = socket.RemoteEndPoint.ToString();
                    clients[i].name = clients[i].ip;

                    clients[i].StartClient();

                    Debug.Log("Connection from " + clients[i].ip + " received");

                    ServerTCP.SendDataTo(i, Encoding.UTF8.GetBytes("You are succesfully connected to the server."));

                    return;
                }
            }
        }



        // With every slot taken the connection is refused.
        socket.Close();
    }

    /// <summary>
    /// Skips empty or closing slots. The send is synchronous.
    /// </summary>
    public static void SendDataTo(int index, byte[] data)
    {
        if (clients[index].socket == null || clients[index].closing)
            return;

        clients[index].socket.Send(data, data.Length, SocketFlags.None);
    }

    /// <summary>
    /// ';' ends each message so the receiver can split messages that arrive together. Index -1
    /// sends to every slot.
    /// </summary>
    public static void SendMessageToClient(string msg, int clientIndex)
    {
        byte[] message = Encoding.UTF8.GetBytes(msg + ";");

        if (clientIndex == -1)
        {
            for (int i = 0; i < MAX_PLAYERS; i++)
            {
                SendDataTo(i, message);
            }
        }
        else
        {
            SendDataTo(clientIndex, message);
        }
    }
}
