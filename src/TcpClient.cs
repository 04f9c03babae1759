/*
 * Holds a TCP connection to RemoteHost:RemotePort, sends newline-terminated UTF-8 text, and
 * gathers newline-delimited lines from the server into messageToProcess. StartClient resolves the
 * host to its first IPv4 address and begins an asynchronous connect. ConnectCallback then sends
 * the opening line, starts the receive loop and raises onConnectedEvent on the main thread through
 * ThreadUtils. ReceiveCallback appends raw text to clientState.sb under the mutex and re-arms
 * itself. On the main thread, Update splits complete lines out of that buffer, keeps a trailing
 * partial line, and retries the connection every ReconnectInterval seconds while disconnected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

using UnityEngine;
using UnityEngine.Events;

public class TcpClient : MonoBehaviour, IStatusCheckable
{
    public string RemoteHost;
    public int RemotePort;
    /// <summary>
    /// Seconds, compared against Time.deltaTime accumulated in Update.
    /// </summary>
    public float ReconnectInterval = 10;
    
    /// <summary>
    /// Reset at every interval, whether or not a reconnect is attempted.
    /// </summary>
    private float ellapsedTime;
    private Socket client;
    /// <summary>
    /// Written from socket callback threads and read on the main thread; set true only after the
    /// opening line is sent and receiving has started.
    /// </summary>
    private bool isConnected;

    /// <summary>
    /// Replaced on each successful connect and set to null by Disconnect; Update reads it only
    /// while isConnected.
    /// </summary>
    private StateObject clientState;

    public UnityEvent onConnectedEvent;
    public UnityEvent onDisconnectedByOther;
    public UnityEvent onKickedByServer;

    /// <summary>
    /// Incremented at every elapsed interval, even while connected, and reset to 0 by a successful
    /// connect and by OnEnable.
    /// </summary>
    private int nbAttempt;

    private char[] separator = new[] { '\n' };
    /// <summary>
    /// Holds complete lines without their '\n'; Update appends to it and each StartClient empties
    /// it.
    /// </summary>
    public List<string> messageToProcess = new List<string>();

    /// <summary>
    /// Guards clientState.sb and messageToProcess, which the socket callback thread and Update on
    /// the main thread both touch. It exists before OnEnable's first connect.
    /// </summary>
    private System.Threading.Mutex mutex = new System.Threading.Mutex(false);

    public bool IsConnected()
    {
        return isConnected;
    }

    private void StartClient(string host, int port)
    {
        try
        {
            messageToProcess.Clear();

            // Dns.GetHostEntry blocks the calling thread, which is the main thread here; a host
            // with no IPv4 address creates no socket, and the next interval tries again.
            IPHostEntry ipHostEntry = Dns.GetHostEntry(host);
            IPAddress remoteAddress = null;
            foreach (var ip in ipHostEntry.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    remoteAddress = ip;
                    break;
                }
            }

            if (remoteAddress != null)
            {
                IPEndPoint endPoint = new IPEndPoint(remoteAddress, port);
                client = new Socket(remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                // The socket is passed as state so the callback completes the connect on that
                // exact socket, even if the field changes meanwhile.
                client.BeginConnect(endPoint, new AsyncCallback(this.ConnectCallback), client);
            }


        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    public void Disconnect()
    {
        if (client != null)
        {
            if (isConnected)
            {
                // Cleared first: the receive callback that the shutdown wakes finds the connection
                // already down and closes nothing twice.
                isConnected = false;
                client.Shutdown(SocketShutdown.Both);
                client.Close();
                clientState = null;
            }
        }
    }

    private void ConnectCallback(IAsyncResult ar)
    {
        try
        {
            //// Retrieve the socket from the state object.  
            Socket client = (Socket)ar.AsyncState;

            // Complete the connection.  
            client.EndConnect(ar);

            nbAttempt = 0;
            Debug.Log("Socket connected to " + client.RemoteEndPoint.ToString());

            // create client state handler
            clientState = new StateObject();
            clientState.workSocket = client;

            // Sends the prefix AT, the session pseudo, then the session token AES-encrypted with
            // the session secret. Any exception here is only logged and leaves isConnected false,
            // so Update retries.
            String pseudo = SessionInfoModel.getInstance().getPseudo();
            String msgPseudo = "AT" + pseudo + ";" + CryptoUtils.AESEncrypt(SessionInfoModel.getInstance().getToken(), SessionInfoModel.getInstance().getSecret());
            Send(msgPseudo);


            ////// Begin receiving the data from the remote device.  
            Receive();

            isConnected = true;

            // Unity objects are generally usable only on the main thread, so the event is queued
            // rather than invoked from this callback thread.
            ThreadUtils.getInstance().ExecuteInUpdate((UnityEngine.Object s) => onConnectedEvent.Invoke());
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    private void Receive()
    {
        try
        {

            // Begin receiving the data from the remote device.  
            client.BeginReceive(clientState.buffer, 0, 256, 0, new AsyncCallback(ReceiveCallback), clientState);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            Debug.Log("Receive - Connection probably lost ...");
            Disconnect();
            isConnected = false;
        }
    }

    private void ReceiveCallback(IAsyncResult ar)
    {
        try
        {
            // State comes from the result, not the field, so a late callback works on its own
            // socket's buffer.
            StateObject clientState = (StateObject)ar.AsyncState;
            Socket client = clientState.workSocket;

            // Read data from the remote device.
            int bytesRead = client.EndReceive(ar);

            // Zero bytes means the peer closed the stream; only the current socket is torn down.
            if (bytesRead > 0)
            {
                // Waits without a timeout, so this thread blocks until Update releases the mutex.
                if (mutex.WaitOne())
                {
                    try
                    {
                        // There  might be more data, so store the data received so far.
                        clientState.sb.Append(Encoding.UTF8.GetString(clientState.buffer, 0, bytesRead));

                        string msg = clientState.sb.ToString();
                        Debug.Log("Received : " + clientState.sb);


                        // Tests the start of the whole buffered text, not the new chunk, so the
                        // match repeats for each chunk that arrives before Update clears sb.
                        if (msg.StartsWith("zz"))
                        {
                            ThreadUtils.getInstance().ExecuteInUpdate(
                                (UnityEngine.Object s) => onDisconnectedByOther.Invoke()
                                );
                        }
                        else if (msg.StartsWith("CF"))
                        {
                            ThreadUtils.getInstance().ExecuteInUpdate(
                                (UnityEngine.Object s) => onKickedByServer.Invoke()
                                );
                        }

                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }

                // Re-arms reception with the same state object after the mutex is released.
                client.BeginReceive(clientState.buffer, 0, 256, 0, new AsyncCallback(ReceiveCallback), clientState);
            }
            else if (client == this.client)
            {
                Debug.Log("Receive - Connection lost ...");
                Disconnect();
                isConnected = false;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            Debug.Log("Receive - Connection probably lost ...");
            // A late callback of a socket closed before the current one was opened (the client
            // disabled and enabled again) leaves the current connection alone, here as above.
            if (((StateObject)ar.AsyncState).workSocket != this.client) return;
            Disconnect();
            isConnected = false;
        }
    }

    /// <summary>
    /// Appends '\n' as the terminator; client must already exist, so this needs a prior
    /// StartClient.
    /// </summary>
    public void Send(String data)
    {
        // Convert the string data to byte data using UTF-8 encoding.  
        byte[] byteData = Encoding.UTF8.GetBytes(data + "\n");

        // Begin sending the data to the remote device.  
        client.BeginSend(byteData, 0, byteData.Length, 0, new AsyncCallback(this.SendCallback), client);
    }

    private void SendCallback(IAsyncResult ar)
    {
        try
        {
            // Retrieve the socket from the state object.  
            Socket client = (Socket)ar.AsyncState;
            // Complete sending the data to the remote device.  
            int bytesSent = client.EndSend(ar);
            Debug.Log("Sent " + bytesSent + " bytes to server.");
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    void Start()
    {

    }

    void OnEnable()
    {
        Debug.Log("TcpClient - enabled, try to connect to remote server ...");
        nbAttempt = 0;
        // Connects at once instead of waiting for the first interval.
        StartClient(RemoteHost, RemotePort);
    }

    void OnDisable()
    {
        Debug.Log("TcpClient - enabled, try to connect to remote server ...");
        // Only an established connection is closed.
        if (isConnected)
        {
            Disconnect();
        }
    }


    public int ConnectionAttempt { get { return nbAttempt; } }

    void Update()
    {
        // Waits at most 3 ms; if the receive thread holds the mutex, the frame's work is skipped,
        // and ellapsedTime does not count that frame.
        if (mutex.WaitOne(3))
        {
            try
            {
                ellapsedTime += Time.deltaTime;
                // With an interval of 10 at 60 frames per second, this fires roughly every 600
                // frames.
                if (ellapsedTime >= ReconnectInterval)
                {
                    nbAttempt += 1;
                    ellapsedTime = 0;
                    if (!IsConnected())
                    {
                        StartClient(RemoteHost, RemotePort);
                    }
                }

                /// message handling:
                if (isConnected && clientState != null)
                {
                    String message = clientState.sb.ToString();


                    /// contains a message response from server
                    if (message.Contains("\n"))
                    {
                        /// reset StringBuilder
                        clientState.sb.Clear();

                        // "A\nB\nC" splits into A, B and C: A and B are complete, and C is put
                        // back into sb. "A\nB\n" ends with an empty element, which is skipped.
                        String[] messagesArrays = message.Split(separator);

                        for (int i = 0; i < messagesArrays.Length; i++)
                        {
                            String b = null;

                            // Every element but the last was followed by '\n', so it is complete;
                            // an empty line between two '\n' is added as an empty string.
                            if (i < messagesArrays.Length - 1)
                            {
                                b = messagesArrays[i];
                            }
                            else if (message[message.Length - 1] == '\n')
                            {

                                if (messagesArrays[i].Length > 0)
                                {
                                    b = messagesArrays[i];
                                }

                            }
                            else
                            {
                                Debug.Log("Last message is incomplete " + messagesArrays[i]);
                                clientState.sb.Append(messagesArrays[i]);

                            }

                            if (b != null)
                            {
                                Debug.Log("Complete message received : " + messagesArrays[i]);
                                messageToProcess.Add(messagesArrays[i]);
                            }
                        }
                    }
                }
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
    }

    public bool getStatus()
    {
        // Reports the same flag as IsConnected for IStatusCheckable.
        return IsConnected();
    }
}
