/*
 * Wraps a blocking TCP socket that logs in as soon as it connects and splits the incoming byte
 * stream into packets. Two receive buffers take turns. Bytes are read into the current one at
 * wptr, and each complete packet at its start is copied out and passed to the handler registered
 * for its type in Protocol's table. The leftover bytes move to the start of the other buffer,
 * which then becomes current. MsgHandler's worker thread calls Connect, Send and Recv and polls
 * isconnected.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Derives from Protocol to use its protected handler table and its size constants.
/// </summary>
public class TcpClient : Protocol
{
    /*
     * Data
     * Buffer: Receive Buffer
     */
    private Socket clientSocket;
    private bool isconnected = false;
    private bool isconnecting = false;
    private byte[] recv_buffer_a;
    private byte[] recv_buffer_b;
    private bool reverse_buffer = false;
    /// <summary>
    /// Counts the valid bytes in the current buffer; a pending packet always starts at index 0 of
    /// it.
    /// </summary>
    private int wptr = 0;

    /*
     * Init
     */
    public TcpClient()
    {
    }

    private byte[] recv_buffer()
    {
        return reverse_buffer ? recv_buffer_b : recv_buffer_a;
    }

    /// <summary>
    /// Example: with wptr 10 holding a 6-byte packet and 4 more bytes, reverse(6, 4) copies bytes
    /// 6..9 to 0..3 of the other buffer, makes that buffer current and sets wptr to 4.
    /// </summary>
    private void reverse(int start, int length)
    {
        byte[] a = reverse_buffer ? recv_buffer_b : recv_buffer_a;
        byte[] b = reverse_buffer ? recv_buffer_a : recv_buffer_b;
        if (length != 0)
        {
            Array.Copy(a, start, b, 0, length);
        }
        reverse_buffer = !reverse_buffer;
        wptr = length;
    }

    public void Init()
    {
        // Each buffer holds 2 × 65532 = 131064 bytes.
        recv_buffer_a = new byte[MAX_MESSAGE_SIZE * 2]; // MAX_SIZE: avoid big data pack
        recv_buffer_b = new byte[MAX_MESSAGE_SIZE * 2]; // MAX_SIZE: avoid big data pack
        wptr = 0;
        reverse_buffer = false;
    }

    /*
     * Func:    Public interface for outside invoke
     * Param:   Host's Name, Host's Port
     */
    public bool Connect(string hostName, int port)
    {
        // isconnecting stops overlapping calls from opening two sockets; every exit path resets
        // it.
        if (isconnecting)
            return false;

        isconnecting = true;

        DebugLog.Log("Try to Connect to " + hostName + ":" + port);

        wptr = 0;
        reverse_buffer = false;

        try
        {
            /*
                * Login to Server
                */
            if (string.IsNullOrEmpty(MsgHandler.Instance.UID) || string.IsNullOrEmpty(MsgHandler.Instance.NickName))
            {
                // Without a UID and a nickname no login packet can be built, so Connect returns
                // false before the socket is touched.
                isconnecting = false;
                return false;
            }

            Protocol.LoginReq login = new Protocol.LoginReq(0);
            Protocol.Message msg = new Protocol.Message();
            msg.AddObject(login);
            // The packet is the LoginReq head followed by three length-prefixed strings; Result
            // then sets the head's size to the byte count after it.
            msg.AddString("serverkey");
            msg.AddString(MsgHandler.Instance.UID);
            msg.AddString(MsgHandler.Instance.NickName);

            /* disconnect if there has one connection */
            if (isconnected)
                isconnected = false;
            if (clientSocket != null)
                clientSocket.Close();

            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            clientSocket.Connect(hostName, port);
            clientSocket.Blocking = true;
            // The login goes out directly, ahead of anything queued in MsgHandler.
            clientSocket.Send(msg.Result(), msg.Length(), SocketFlags.None);
            msg.Close();

            isconnected = true;
            isconnecting = false;
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        isconnecting = false;
        return false;
    }

    public void Disconnect()
    {
        isconnecting = false;
        isconnected = false;

        if (clientSocket != null)
        {
            clientSocket.Close();
            clientSocket = null;
        }
    }

    public void Send(byte[] buffer, int length)
    {
        // Drops the bytes when not connected. A SocketException closes the connection, while other
        // exceptions are caught and ignored.
        if (!isconnected || clientSocket == null)
            return;

        if (!clientSocket.Connected)
            return;

        try
        {
            clientSocket.Send(buffer, length, SocketFlags.None);
        }
        catch (Exception e)
        {
            // Disconnect
            if (e is SocketException)
            {
                Disconnect();
                return;
            }
        }
    }

    /// <summary>
    /// Returns false only when it drops the connection. It keeps reading while Available reports
    /// data, so one call can consume several packets.
    /// </summary>
    public bool Recv()
    {
        if (!isconnected || clientSocket == null)
            return true;

        if (!clientSocket.Connected)
        {
            Disconnect();
            return false;
        }

        try
        {
            while (clientSocket.Available > 0)
            {
                /*
                 * Store UnComplete Packet
                 */
                wptr += clientSocket.Receive(recv_buffer(), wptr, recv_buffer().Length - wptr, SocketFlags.None);

                /*
                 * Analyse Recved Packed
                 */
                while (wptr >= Marshal.SizeOf(typeof(Protocol.NullMsg)))
                {
                    /*
                     * Get Packet Head
                     */
                    Protocol.NullMsg nul = (Protocol.NullMsg)Protocol.BytesToStruct(recv_buffer(), typeof(Protocol.NullMsg));

                    // Rejects a size below the 2 type bytes or one too large to fit in a buffer,
                    // then disconnects.
                    if (nul.head.size < sizeof(UInt16) || nul.head.size > recv_buffer().Length - Marshal.SizeOf(typeof(int)))
                    {
                        DebugLog.LogWarning("Bad message len " + nul.head.size + ", message type " + nul.head.type);
                        Disconnect();
                        return false;
                    }

                    /*
                     * Handle 'Enough' packet, maybe cut-off part packet in var:recvbuffer
                     */
                    if (wptr >= nul.getTotalSize())
                    {
                        if (message_handler[nul.head.type] == null)
                        {
                            DebugLog.LogWarning("Unrecorgnized Message type " + nul.head.type + ", message len " + nul.head.size);
                        }
                        else
                        {
                            // The handler gets its own copy of the whole buffer because reverse
                            // and later reads reuse the receive buffers before the queued callback
                            // may run.
                            byte[] buff = new byte[recv_buffer().Length];
                            Array.Copy(recv_buffer(), buff, recv_buffer().Length);
                            Loom.QueueOnMainThread(() =>
                            {
                                message_handler[nul.head.type](buff); // dispatch message to listener
                            });
                        }
                        /*
                         * Analyse Left Packet
                         */
                        reverse(nul.getTotalSize(), wptr - nul.getTotalSize());
                    }
                    else
                    {
                        // An incomplete packet stays at index 0 until more bytes arrive.
                        break;
                    }
                }

                if (!isconnected || clientSocket == null)
                    return true;
            }
        }
        catch (Exception e)
        {
            // Disconnect
            if (e is SocketException)
            {
                SocketException ex = (e as SocketException);
                DebugLog.LogWarning(e.ToString());
                // A SocketException with code 10035 is only logged and leaves the connection up;
                // any other code disconnects.
                if (ex.ErrorCode != 10035)
                {
                    Disconnect();
                    return false;
                }
            }
        }

        return true;
    }

    public bool isConnected()
    {
        return isconnected;
    }
}
