/*
 * Connects a TCP socket to port 1004 on the loopback address when the component wakes, then runs
 * an asynchronous receive loop that re-arms itself after each chunk. Each chunk is copied out of
 * the shared 8142-byte buffer into an exactly sized array. A byte array can also be sent
 * asynchronously over the same socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class Client2 : MonoBehaviour
{
    private Socket _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

    byte[] _recieveBuffer = new byte[8142];

    private void Awake()
    {
        SetupServer();
    }

    private void SetupServer()
    {
        try
        {
            // Connect blocks until it succeeds or fails; on failure the error is logged and no
            // receive is started.
            _clientSocket.Connect(new IPEndPoint(IPAddress.Loopback, 1004));
        }
        catch (SocketException ex)
        {
            Debug.Log(ex.Message);
            return;
        }

        _clientSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
    }

    private void ReceiveCallback(IAsyncResult AR)
    {
        //Check how much bytes are recieved
        int recieved = _clientSocket.EndReceive(AR);

        // Zero bytes means the remote side closed the connection; returning without re-arming ends
        // the loop.
        if (recieved <= 0)
            return;

        //Copy the recieved data into new buffer , to avoid null bytes
        byte[] recData = new byte[recieved];
        // The copy must happen before the next BeginReceive, because that call reuses the same
        // buffer.
        Buffer.BlockCopy(_recieveBuffer, 0, recData, 0, recieved);

        //Start receiving again
        _clientSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
    }

    private void SendData(byte[] data)
    {
        SocketAsyncEventArgs socketAsyncData = new SocketAsyncEventArgs();
        socketAsyncData.SetBuffer(data, 0, data.Length);
        _clientSocket.SendAsync(socketAsyncData);
    }
}
