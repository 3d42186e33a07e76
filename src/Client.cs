/*
 * Holds one connected peer's socket and reads from it asynchronously. StartClient needs socket set
 * first, then starts a read. ReceiveCallback decodes each chunk as UTF-8, hands it to GameManager
 * with this client's index and starts the next read. A zero-byte read or any exception closes the
 * client. Other code reads the closing flag and the socket to tell whether the slot is live.
 */
using System;
using System.Text;
using UnityEngine;
using System.Net.Sockets;

public class Client
{
    public int index;
    public string ip;
    public string name = "";
    
    public Socket socket;
    /// <summary>
    /// Each read is capped at 1024 bytes, so a longer message arrives over several callbacks, each
    /// decoded on its own.
    /// </summary>
    public byte[] buffer = new byte[1024];

    /// <summary>
    /// Set by CloseClient, and senders skip a client while it is true.
    /// </summary>
    public bool closing = false;

    public void StartClient()
    {
        // Cleared before the first read, since a peer that has already left closes the client
        // in that read.
        closing = false;
        socket.BeginReceive(
                            buffer,
                            0,
                            buffer.Length,
                            SocketFlags.None,
                            new AsyncCallback(ReceiveCallback),
                            socket
                );
    }

    public void ReceiveCallback(IAsyncResult ar)
    {
        // The socket travels as the async state, so the callback ends the read on the socket that
        // started it.
        Socket socket = (Socket)ar.AsyncState;

        try
        {
            int received = socket.EndReceive(ar);

            // A zero-byte read means the peer has shut down its side.
            if (received <= 0)
            {
                CloseClient(index);
            }
            else
            {
                string text = Encoding.UTF8.GetString(buffer, 0, received);

                if(GameManager.Instance != null)
                {
                    GameManager.Instance.MessageFromClient(index, text);
                }


                Debug.Log("Message from the client " + index + ": " + text);

                buffer = new byte[1024];

                // Starting the next read only after handling the current chunk keeps one receive
                // outstanding at a time.
                socket.BeginReceive(
                        buffer,
                        0,
                        buffer.Length,
                        SocketFlags.None,
                        new AsyncCallback(ReceiveCallback),
                        socket
                );



            }
        }
        catch
        {
            // Any exception from ending the read, from the message handler or from starting the
            // next read closes the client.
            CloseClient(index);
        }
    }

    /// <summary>
    /// Marks the client closing before notifying GameManager and closing the socket. The socket
    /// field stays set, so the slot still counts as occupied.
    /// </summary>
    private void CloseClient(int index)
    {
        closing = true;

        Debug.Log("Connection from " + ip + " has been terminated.");

        if(GameManager.Instance != null)
        {
            GameManager.Instance.ClientDisconnected(index);
        }

        socket.Close();
    }
}
