/*
 * Defines a binary wire protocol for a chat connection and a singleton that drives it on a
 * background thread. Protocol turns packed structs into bytes through Marshal and keeps a static
 * table of handlers indexed by 16-bit message type. It builds outgoing packets with Message, whose
 * first four bytes become a length field. MsgHandler.Send copies each finished Message into a
 * locked queue; the worker thread started by Open moves the messages to a private buffer, writes
 * them through TcpClient, and polls TcpClient.Recv for incoming packets. Update runs the heartbeat
 * timer on the caller's thread and sets flags that the worker reads to drop and reopen the
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Threading;
using System.Text;

/*
* MsgHandler
 * 消息处理
*/
public class Protocol
{
    // ProtocolHead Max Limit, head ~ 2Byte (uint16)
    public const uint MAX_MESSAGE_SIZE = 65536 - 4;
    public const uint MAX_DATA_SIZE = 64000;
    // Header - 2Byte Reservered = 2Byte
    public const uint MAX_MESSAGE_ID = 65536;

    /// <summary>
    /// A handler receives a buffer whose first six bytes are the packet's msgHead, followed by its
    /// body.
    /// </summary>
    public delegate bool MessageHandler(byte[] buffer);
    public static System.DateTime time_zero = new System.DateTime(1970, 1, 1);
    /// <summary>
    /// There is one slot for each possible 16-bit type, so any ushort read from the wire can index
    /// it directly. An empty slot is null, and Recv logs packets of that type as unrecognized.
    /// </summary>
    protected static MessageHandler[] message_handler = new MessageHandler[65536];

    /// <summary>
    /// Each value comes from the msgID enum of the matching struct, so these names stay in step
    /// with the ids those structs put on the wire.
    /// </summary>
    public enum TYPE
    {
        SC_ReturnCode = (int)ReturnCodeAck.msgID.id,
        SC_Login_Ack = (int)LoginAck.msgID.id,
        SC_EnterChannelSucess = (int)EnterChannelSucess.msgID.id,
        SC_EnterChannelFaile = (int)EnterChannelFailure.msgID.id,
        SC_ServerToChannel = (int)ServerToChannel.msgID.id,
        SC_ServerToTarget = (int)ServerToTarget.msgID.id,
        SC_Ban = (int)Ban.msgID.id,
    }

    /// <summary>
    /// Copies the value through unmanaged memory. Marshal lays obj out by its StructLayout (Pack =
    /// 1 here, so there is no padding), the block is copied into a new array, and the unmanaged
    /// block is freed. A boxed int yields its 4 bytes in native byte order, which AddString and
    /// Result rely on.
    /// </summary>
    public static byte[] StructToBytes(object obj)
    {
        int size = Marshal.SizeOf(obj);
        IntPtr buff = Marshal.AllocHGlobal(size);

        Marshal.StructureToPtr(obj, buff, false);
        byte[] bytes = new byte[size];
        Marshal.Copy(buff, bytes, 0, size);
        Marshal.FreeHGlobal(buff);
        return bytes;
    }

    /// <summary>
    /// Reads Marshal.SizeOf(type) bytes starting at startindex into a new boxed instance of type,
    /// using a temporary unmanaged block. If fewer bytes remain than that size, an error is logged
    /// before the copy is attempted. Example: reading msgHead at index 0 takes bytes 0..5, giving
    /// size from bytes 0..3 and type from bytes 4..5.
    /// </summary>
    public static object BytesToStruct(byte[] buf, int startindex, System.Type type)
    {
        int size = Marshal.SizeOf(type);
        if (buf.Length - startindex < size)
        {
            DebugLog.LogError("BytesToStruct Error: buf length not match structure");
        }

        IntPtr buffer = Marshal.AllocHGlobal(size);
        Marshal.Copy(buf, startindex, buffer, size);
        object obj = Marshal.PtrToStructure(buffer, type);
        Marshal.FreeHGlobal(buffer);
        return obj;
    }

    public static object BytesToStruct(byte[] buff, System.Type type)
    {
        return BytesToStruct(buff, 0, type);
    }

    /// <summary>
    /// Uses += so several handlers can share one id as a multicast delegate. Registering the same
    /// delegate twice makes it run twice per packet.
    /// </summary>
    public static void RegisterMsg(ushort id, MessageHandler handler)
    {
        message_handler[id] += handler;
    }

    /*
     * Send
     *
     */
    public class Message
    {
        /// <summary>
        /// Collects the packet in the order of the Add calls. Result later overwrites the first
        /// four bytes, so the first object added is expected to begin with a 4-byte size field such
        /// as msgHead.size.
        /// </summary>
        System.IO.MemoryStream m_objMessage = new System.IO.MemoryStream();

        public Message()
        {
        }

        /// <summary>
        /// Appends the marshalled bytes of obj with no prefix. A message struct writes its 6-byte
        /// head and then its own fields.
        /// </summary>
        public void AddObject(object obj)
        {
            byte[] bytes = Protocol.StructToBytes(obj);
            m_objMessage.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes a 4-byte length taken from the UTF-8 byte count, not the character count, and
        /// then the bytes themselves; ServerToTarget.ReadString reads the same layout. Example:
        /// "ab" becomes the int 2 followed by two bytes, six bytes in all.
        /// </summary>
        public void AddString(string obj)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(obj);
            AddObject(bytes.Length);
            AddByte(bytes);
        }

        public void AddByte(byte[] b)
        {
            m_objMessage.Write(b, 0, b.Length);
        }

        /// <summary>
        /// Seeks back to the start and overwrites the size field in place, so the stream's length
        /// does not change. The position is left just after the size field.
        /// </summary>
        public byte[] Result()
        {
            // Length: Size of header.Type + header.Size + UserData
            m_objMessage.Seek(0, System.IO.SeekOrigin.Begin);
            // The length excludes the size field itself, so it counts the 2-byte type plus the
            // payload, which matches getTotalSize in Recv. Example: a lone Heart struct is 6
            // bytes, so the field becomes 2.
            int length = (int)m_objMessage.Length - 4;

            byte[] tmp = Protocol.StructToBytes(length);
            m_objMessage.Write(tmp, 0, tmp.Length);

            return m_objMessage.ToArray();
        }

        /// <summary>
        /// Gives the full byte count including the 4-byte size field. Msg and TcpClient.Connect use
        /// it as the number of bytes to send.
        /// </summary>
        public int Length()
        {
            return (int)m_objMessage.Length;
        }

        /// <summary>
        /// Result has already returned a separate array from ToArray, so that array stays usable
        /// after the stream is disposed.
        /// </summary>
        public void Close()
        {
            m_objMessage.Dispose();
        }
    }

    /***************
     * 类型定义规则 * 
     ***************/

    // 基本协议头
    [System.Serializable]
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 6)]
    public struct msgHead
    {
        /// <summary>
        /// size counts only the bytes after itself, that is the 2-byte type plus the body, so a
        /// whole packet is size + 4 bytes long. Recv rejects any value below 2.
        /// </summary>
        [FieldOffset(0)]
        public int size; // 包按照size截取，多余的包由客户端主动分析。
        [FieldOffset(4)]
        public UInt16 type; // 包的类型

        /// <summary>
        /// Starts size at 2, the head's own type bytes; each message constructor below then
        /// replaces it with its full Marshal size.
        /// </summary>
        public msgHead(UInt16 id)
        {
            size = sizeof(UInt16);
            type = id;
        }
    }

    // 空消息：利用它客户端可以对包进行分割器(Stream Protocol)
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NullMsg
    {
        public msgHead head;
        /// <summary>
        /// Adds the 4 bytes of the size field itself. For a bare Heart with size 2 this gives 6,
        /// the number of bytes the packet takes in the receive buffer.
        /// </summary>
        public int getTotalSize() { return head.size + Marshal.SizeOf(head.size.GetType()); }
    }

    // 12字节byte数组
    [System.Serializable]
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 12)]
    public struct Byte12
    {
        /// <summary>
        /// Three 4-byte fields make a 12-byte blob that marshals inline, so it can sit inside a
        /// packed struct as fixed-size text.
        /// </summary>
        [FieldOffset(0)]
        uint _t1;
        [FieldOffset(4)]
        uint _t2;
        [FieldOffset(8)]
        uint _t3;

        public byte[] Get()
        {
            return Protocol.StructToBytes(this);
        }

        // Set replacing whole of the array
        public void Set(byte[] buffer)
        {
            // Clearing first means an oversized buffer, which is only logged, leaves the blob all
            // zero instead of keeping its old contents.
            _t1 = 0;
            _t2 = 0;
            _t3 = 0;
            if (buffer.Length == Marshal.SizeOf(this))
            {
                this = (Byte12)Protocol.BytesToStruct(buffer, typeof(Byte12));
            }
            else if (buffer.Length < Marshal.SizeOf(this))
            {
                // fill with 0x00
                byte[] newbuff = new byte[Marshal.SizeOf(this)];
                // Example: "hi" gives 2 bytes, which are copied to the front of a zeroed 12-byte
                // array, so bytes 2..11 stay zero.
                System.Array.Copy(buffer, newbuff, buffer.Length);
                this = (Byte12)Protocol.BytesToStruct(newbuff, typeof(Byte12));
            }
            else
            {
                DebugLog.LogError("Byte12::Set --Bad Array Size");
            }
        }

        public void Set(string buffer)
        {
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(buffer);
            Set(buf);
        }

        public string GetString()
        {
            // Decodes all 12 bytes, so the zero padding written by Set comes back as trailing NUL
            // characters.
            return new string(System.Text.Encoding.UTF8.GetChars(Get()));
        }
    }

    // 24字节byte数组
    [System.Serializable]
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 24)]
    public struct Byte24
    {
        /// <summary>
        /// Three 8-byte fields give a 24-byte inline blob.
        /// </summary>
        [FieldOffset(0)]
        ulong _t1;
        [FieldOffset(8)]
        ulong _t2;
        [FieldOffset(16)]
        ulong _t3;

        public byte[] Get()
        {
            return Protocol.StructToBytes(this);
        }

        // Set replacing whole of the array
        public void Set(byte[] buffer)
        {
            // An oversized input is only logged, so these resets leave the blob all zero.
            _t1 = 0;
            _t2 = 0;
            _t3 = 0;
            if (buffer.Length == Marshal.SizeOf(this))
            {
                this = (Byte24)Protocol.BytesToStruct(buffer, typeof(Byte24));
            }
            else if (buffer.Length < Marshal.SizeOf(this))
            {
                // fill with 0x00
                byte[] newbuff = new byte[Marshal.SizeOf(this)];
                // Short input is zero-padded to 24 bytes before it is unmarshalled.
                System.Array.Copy(buffer, newbuff, buffer.Length);
                this = (Byte24)Protocol.BytesToStruct(newbuff, typeof(Byte24));
            }
            else
            {
                DebugLog.LogError("Byte24::Set --Bad Array Size");
            }
        }

        // Set Replace whole of the array with utf8 coding
        public void Set(string buffer)
        {
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(buffer);
            Set(buf);
        }

        // Get String from [0]~[sizeof(this)-1]
        public string GetString()
        {
            // Padding bytes decode to NUL characters at the end of the string.
            return new string(System.Text.Encoding.UTF8.GetChars(Get()));
        }
    }

    // 32字节byte数组
    [System.Serializable]
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 32)]
    public struct Byte32
    {
        /// <summary>
        /// Four 8-byte fields give a 32-byte inline blob.
        /// </summary>
        [FieldOffset(0)]
        ulong _t1;
        [FieldOffset(8)]
        ulong _t2;
        [FieldOffset(16)]
        ulong _t3;
        [FieldOffset(24)]
        ulong _t4;

        public byte[] Get()
        {
            return Protocol.StructToBytes(this);
        }

        // Set replacing whole of the array
        public void Set(byte[] buffer)
        {
            // An oversized input is only logged, so these resets leave the blob all zero.
            _t1 = 0;
            _t2 = 0;
            _t3 = 0;
            _t4 = 0;
            if (buffer.Length == Marshal.SizeOf(this))
            {
                this = (Byte32)Protocol.BytesToStruct(buffer, typeof(Byte32));
            }
            else if (buffer.Length < Marshal.SizeOf(this))
            {
                // fill with 0x00
                byte[] newbuff = new byte[Marshal.SizeOf(this)];
                // Short input is zero-padded to 32 bytes before it is unmarshalled.
                System.Array.Copy(buffer, newbuff, buffer.Length);
                this = (Byte32)Protocol.BytesToStruct(newbuff, typeof(Byte32));
            }
            else
            {
                DebugLog.LogError("Byte32::Set --Bad Array Size");
            }
        }

        public void Set(string buffer)
        {
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(buffer);
            Set(buf);
        }

        public string GetString()
        {
            // All 32 bytes are decoded, so padding comes back as trailing NUL characters.
            return new string(System.Text.Encoding.UTF8.GetChars(Get()));
        }
    }

    // 64字节byte数组
    [System.Serializable]
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 64)]
    public struct Byte64
    {
        /// <summary>
        /// Eight 8-byte fields give a 64-byte inline blob.
        /// </summary>
        [FieldOffset(0)]
        ulong _t1;
        [FieldOffset(8)]
        ulong _t2;
        [FieldOffset(16)]
        ulong _t3;
        [FieldOffset(24)]
        ulong _t4;
        [FieldOffset(32)]
        ulong _t5;
        [FieldOffset(40)]
        ulong _t6;
        [FieldOffset(48)]
        ulong _t7;
        [FieldOffset(56)]
        ulong _t8;

        public byte[] Get()
        {
            return Protocol.StructToBytes(this);
        }

        // Set replacing whole of the array
        public void Set(byte[] buffer)
        {
            // An oversized input is only logged, so these resets leave all 64 bytes zero.
            _t1 = 0;
            _t2 = 0;
            _t3 = 0;
            _t4 = 0;
            _t5 = 0;
            _t6 = 0;
            _t7 = 0;
            _t8 = 0;
            if (buffer.Length == Marshal.SizeOf(this))
            {
                this = (Byte64)Protocol.BytesToStruct(buffer, typeof(Byte64));
            }
            else if (buffer.Length < Marshal.SizeOf(this))
            {
                // fill with 0x00
                byte[] newbuff = new byte[Marshal.SizeOf(this)];
                // Short input is zero-padded to 64 bytes before it is unmarshalled.
                System.Array.Copy(buffer, newbuff, buffer.Length);
                this = (Byte64)Protocol.BytesToStruct(newbuff, typeof(Byte64));
            }
            else
            {
                DebugLog.LogError("Byte64::Set --Bad Array Size");
            }
        }

        public void Set(string buffer)
        {
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(buffer);
            Set(buf);
        }

        public string GetString()
        {
            // All 64 bytes are decoded, so padding comes back as trailing NUL characters.
            return new string(System.Text.Encoding.UTF8.GetChars(Get()));
        }
    }

    /*
     * @Exname: ReturnCodeAck
     * @Func: 
     * @Value: 
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ReturnCodeAck
    {
        /// <summary>
        /// msgID holds the 16-bit type written into head.type, and Protocol.TYPE reads it.
        /// </summary>
        public enum msgID { id = 5 }
        public msgHead head;
        ReturnCodeAck(UInt16 id)
        {
            head = new msgHead(5);
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }

    /*
     * @Exname: LoginReq
     * @Func: Login Request from client to server
     * @Value:
     * @Param Key: ServerKey
     * @Param List: MsgArray<>
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LoginReq
    {
        /// <summary>
        /// Type 100 is the login packet that TcpClient.Connect sends as soon as the socket opens.
        /// </summary>
        public enum msgID { id = 100 }
        public msgHead head;

        public LoginReq(UInt16 id)
        {
            head = new msgHead(0x0064);
            // Sets size to the full struct length, 6 bytes here. When TcpClient.Connect adds this
            // struct first to a Message, Result replaces size with the packet's length minus 4.
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }

    /*
     * @Exname: LoginAck
     * @Func: Login Respond from server to client
     * @Value: 0 => OK
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LoginAck
    {
        public enum msgID { id = 101 }
        public msgHead head;

        /// <summary>
        /// With Pack = 1 this int sits directly after the 6-byte head, at offset 6.
        /// </summary>
        public int m_n32Code;

        public LoginAck(UInt16 id)
        {
            head = new msgHead(0x0065);
            m_n32Code = 0;
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }

    /*
     * @Exname: Heart
     * @Func: Heart-Beat Detect from client to server
     * @Value: client request to server empty for detect server alive
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Heart
    {
        public enum msgID { id = 1 }
        public msgHead head;

        public Heart(UInt16 id)
        {
            // Heart carries only its head; SendHeart rewrites size to 2 before sending it.
            head = new msgHead(0x01);
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }

    /*
     * @Exname: HeartAck
     * @Func: HeartAck Detect from server to client
     * @Value: server respond empty for tell client server is alive
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HeartAck
    {
        /// <summary>
        /// Open registers OnHeartAck for type 2, this id.
        /// </summary>
        public enum msgID { id = 2 }
        public msgHead head;

        public HeartAck(UInt16 id)
        {
            head = new msgHead(0x02);
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }


    /*
     * @Exname: SendFriendsList
     * @Func: Send friend account from client to server
     * @Value: ArrayList
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SendFriendsList
    {
        public enum msgID { id = 103 }
        public msgHead head;

        public int m_n32FriendsCnt;

        public SendFriendsList(UInt16 id)
        {
            head = new msgHead(0x67);
            m_n32FriendsCnt = 0;
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }

    /*
     * @Exname: FriendsListLiveReport
     * @Func: Tell client account which is online or offline
     * @Value: ArrayList
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FriendsListLive
    {
        public enum msgID { id = 104 }
        public msgHead head;

        public int m_n32FriendsCnt;

        public FriendsListLive(UInt16 id)
        {
            head = new msgHead(0x68);
            m_n32FriendsCnt = 0;
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }


    /*
     * @Exname: EnterChannel
     * @Func: Tell Server that client want to enter the special lobby or channel
     * @Value: TargetChannelID
     * 
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EnterChannel
    {
        public enum msgID { id = 107 }
        public msgHead head;

        public EnterChannel(UInt16 id)
        {
            head = new msgHead(0x6b);
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }

    /*
     * @Exname: EnterChannelSucess
     * @Func: Tell Client that the request channel is available and client can enter.
     * @Value:
     * 
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EnterChannelSucess
    {
        public enum msgID { id = 108 }
        public msgHead head;

        public EnterChannelSucess(UInt16 id)
        {
            head = new msgHead(0x6c);
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }

    /*
     * @Exname: EnterChannelFailure
     * @Func: Tell Client that the request channel is unavailable
     * @Value: reason
     * 
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EnterChannelFailure
    {
        public enum msgID { id = 109 }
        public msgHead head;

        public EnterChannelFailure(UInt16 id)
        {
            head = new msgHead(0x6d);
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }

    /*
     * @Exname: SendToChannel
     * @Func: Client Request to Send a string message to channels
     * @Value:
     * 
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SendToChannel
    {
        public enum msgID { id = 110 }
        public msgHead head;

        public int m_n32MessageType; // 系统公告=0,文字频道=1,语音频道(广播)=2,玩家队伍系统消息(点击无效果)=3

        public SendToChannel(UInt16 id)
        {
            head = new msgHead(0x6e);
            m_n32MessageType = 0;
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }

    /*
     * @Exname: SendToTarget
     * @Func: Client Request to Send a string message to channels
     * @Value:
     * 
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SendToTarget
    {
        public enum msgID { id = 111 }
        public msgHead head;

        public int m_n32MessageType; // 系统公告=0,文字频道=1,语音频道(广播)=2,玩家队伍系统消息(点击无效果)=3

        public SendToTarget(UInt16 id)
        {
            head = new msgHead(0x6f);
            m_n32MessageType = 0;
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }

    /*
     * @Exname: ServerToTarget
     * @Func: Server Send a string message to targets
     * @Value:
     * 
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ServerToTarget
    {
        public enum msgID { id = 113 }
        public msgHead head;

        public int m_n32MessageType; // 系统公告=0,文字频道=1,语音频道(广播)=2,玩家队伍系统消息(点击无效果)=3
        /// <summary>
        /// Parse fills these strings from length-prefixed UTF-8 fields that follow the fixed part
        /// of the packet.
        /// </summary>
        public string src_id;
        public string src_name;
        public string dst_name;
        public string content;

        public ServerToTarget(UInt16 id)
        {
            head = new msgHead(0x71);
            m_n32MessageType = 0;
            src_id = null;
            src_name = null;
            dst_name = null;
            content = null;
            head.size = (UInt16)Marshal.SizeOf(this);
        }

        /// <summary>
        /// Reads the 6-byte head, then the 4-byte message type at offset 6, then four
        /// length-prefixed strings from offset 10 in the order src_id, src_name, dst_name, content.
        /// Example: if src_id has length 3, its bytes sit at 14..16 and src_name's prefix is read
        /// at offset 17.
        /// </summary>
        public static ServerToTarget Parse(byte[] buffer)
        {
            ServerToTarget st;
            st.head = (msgHead)Protocol.BytesToStruct(buffer, typeof(msgHead));
            int start = Marshal.SizeOf(typeof(msgHead));
            st.m_n32MessageType = (int)Protocol.BytesToStruct(buffer, start, typeof(int));
            start += 4;

            st.src_id = ReadString(buffer, ref start);
            st.src_name = ReadString(buffer, ref start);
            st.dst_name = ReadString(buffer, ref start);
            st.content = ReadString(buffer, ref start);

            return st;
        }

        /// <summary>
        /// Needs 4 bytes for the length and then that many bytes. On failure it logs, moves start
        /// to the end of the buffer and returns an empty string. Moving start makes every later
        /// field fail the first check, so the fields after a bad one also come back empty.
        /// </summary>
        private static string ReadString(byte[] buffer, ref int start)
        {
            if (start < 0 || buffer.Length - start < 4)
            {
                DebugLog.LogError("ServerToTarget::Parse --Bad String Offset");
                start = buffer.Length;
                return string.Empty;
            }
            int length = (int)Protocol.BytesToStruct(buffer, start, typeof(int));
            start += 4;
            if (length < 0 || length > buffer.Length - start)
            {
                DebugLog.LogError("ServerToTarget::Parse --Bad String Length");
                start = buffer.Length;
                return string.Empty;
            }
            string str = Encoding.UTF8.GetString(buffer, start, length);
            start += length;
            return str;
        }
    }

    /*
        * @Exname: ServerToChannel
        * @Func: Server Send a string message to channels
        * @Value:
        * 
       */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ServerToChannel
    {
        public enum msgID { id = 112 }
        public msgHead head;

        public int m_n32MessageType; // 系统公告=0,文字频道=1,语音频道(广播)=2,玩家队伍系统消息(点击无效果)=3
        public string src_id;
        public string src_name;
        public string dst_name;
        public string content;

        public ServerToChannel(UInt16 id)
        {
            head = new msgHead(0x70);
            m_n32MessageType = 0;
            src_id = null;
            src_name = null;
            dst_name = null;
            content = null;
            head.size = (UInt16)Marshal.SizeOf(this);
        }

        public static ServerToChannel Parse(byte[] buffer)
        {
            // Reuses ServerToTarget.Parse because both packets carry the same fields in the same
            // order; only the value in head.type differs.
            ServerToTarget st = ServerToTarget.Parse(buffer);
            ServerToChannel sc;

            sc.head = st.head;
            sc.m_n32MessageType = st.m_n32MessageType;
            sc.src_id = st.src_id;
            sc.src_name = st.src_name;
            sc.dst_name = st.dst_name;
            sc.content = st.content;

            return sc;
        }
    }

    /*
     * @Exname: KickC2S
     * @Func: Tell Server some role will be kicked off lobby in minutes
     * @Value:
     * 
    */
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Ban
    {
        public enum msgID { id = 117 }
        public msgHead head;

        public Ban(UInt16 id)
        {
            // Type 0x75 equals msgID 117, which is mapped to Protocol.TYPE.SC_Ban.
            head = new msgHead(0x75);
            head.size = (UInt16)Marshal.SizeOf(this);
        }
    }

}

/// <summary>
/// Owns the TcpClient, the outgoing queues and the worker thread. The bool flags are the signals
/// between Connect and Update on the calling thread and ProcessMsg on the worker.
/// </summary>
internal class MsgHandler : Singleton<MsgHandler>
{
    /*
     * Data
     */
    private Thread m_pobjMsgThread; // 发送消息的线程
    private TcpClient m_pobjTcpClient;
    /// <summary>
    /// Send fills this queue from the caller's thread. The worker drains it under a lock into
    /// m_msgQueBuffer, which only the worker uses, so socket writes happen outside the lock.
    /// </summary>
    private MsgQue m_msgQue;
    private Queue<Msg> m_msgQueBuffer;
    /// <summary>
    /// m_bFlagRun ends the worker loop. m_bFlagSend and m_bFlagRecv gate socket writes and reads
    /// and are set by DoConnect and cleared by DoDisconnect. m_bReconnect asks the worker to close
    /// the socket once. m_bAutoConnect lets the worker reconnect while it is disconnected.
    /// </summary>
    private bool m_bFlagRun;
    private bool m_bFlagSend;
    private bool m_bFlagRecv;
    private bool m_bReconnect;
    private bool m_bAutoConnect;
    /// <summary>
    /// Set from outside through Logined; heartbeats are sent and checked only while it is true.
    /// </summary>
    private bool m_bLogined;

    /// <summary>
    /// Holds the real time of the last heartbeat check, which Update compares against a 5-second
    /// period.
    /// </summary>
    private float m_fTimer;
    /// <summary>
    /// Holds one timestamp for each heartbeat sent and not yet answered. OnHeartAck removes one for
    /// each HeartAck, so a non-empty queue at the next check means no answer arrived within 5
    /// seconds.
    /// </summary>
    private Queue<float> m_queHearBeatQueue;

    /*
     * Init
     */
    public MsgHandler()
    {
    }

    public bool Logined
    {
        set { m_bLogined = value; }
    }

    private string m_strUID;

    public string UID
    {
        get { return m_strUID; }
        set { m_strUID = value; }
    }

    private string m_strNickName;

    public string NickName
    {
        get { return m_strNickName; }
        set { m_strNickName = value; }
    }

    private string m_strVipLevel;

    public string VipLevel
    {
        get { return m_strVipLevel; }
        set { m_strVipLevel = value; }
    }

    /// <summary>
    /// The thread check makes a second Open do nothing until Close. Open only prepares: nothing
    /// connects until Connect sets m_bAutoConnect. The worker is a background thread at lowest
    /// priority, so it does not keep the process alive.
    /// </summary>
    public void Open()
    {
        if (m_pobjMsgThread != null)
        {
            return;
        }

        m_pobjTcpClient = new TcpClient();
        m_pobjTcpClient.Init();

        m_msgQue = new MsgQue();
        m_msgQueBuffer = new Queue<Msg>();
        m_bFlagRun = true;
        m_bReconnect = false;

        m_queHearBeatQueue = new Queue<float>();
        // Register heart check
        Protocol.RegisterMsg(2, OnHeartAck);

        m_pobjMsgThread = new Thread(new ThreadStart(ProcessMsg));
        m_pobjMsgThread.Name = "thread_msg";
        m_pobjMsgThread.IsBackground = true;
        m_pobjMsgThread.Priority = ThreadPriority.Lowest;
        m_pobjMsgThread.Start();
    }

    /// <summary>
    /// Stops the loop by clearing m_bFlagRun and drops queued messages. Clearing the identity
    /// strings makes TcpClient.Connect refuse to log in until they are set again. Join waits only 3
    /// milliseconds, so the worker may still finish its current pass after the field is nulled.
    /// </summary>
    public void Close()
    {
        if (m_pobjMsgThread == null)
        {
            return;
        }

        m_msgQue.Clear();
        m_msgQueBuffer.Clear();
        m_bFlagRun = false;
        m_bReconnect = false;

        m_strUID = string.Empty;
        m_strNickName = string.Empty;
        m_strVipLevel = string.Empty;
        Disconnect();
        m_pobjMsgThread.Join(3);
        m_pobjMsgThread = null;
    }

    /*
     * Connection Control
    */
    public void Connect()
    {
        m_bAutoConnect = true; // enable auto reconnection
        // Restarting the timer and clearing unanswered heartbeats gives the new connection a full
        // 5-second window before Update checks again.
        m_fTimer = Time.realtimeSinceStartup; // setup timer
        if (m_queHearBeatQueue != null)
        {
            m_queHearBeatQueue.Clear();
        }

        if (IsConnected())
        {
            return; // Ignore while connected.
        }
        // On its next pass the worker sees this flag and calls DoDisconnect. Because
        // m_bAutoConnect is now set, it then calls DoConnect.
        m_bReconnect = true; // May not reconnect immediately, when it happen
    }

    /// <summary>
    /// Clearing m_bAutoConnect stops both the worker and Update from reconnecting; only a later
    /// Connect resumes them.
    /// </summary>
    public void Disconnect()
    {
        m_bAutoConnect = false;
        m_bLogined = false;

        DoDisconnect();
    }

    /// <summary>
    /// Runs on the worker thread with the address from UserPassportData. An empty host or port
    /// returns without touching the send and receive flags, and int.Parse throws on a port that is
    /// not a number.
    /// </summary>
    private void DoConnect(string addr, string port)
    {
        if (string.IsNullOrEmpty(addr) || string.IsNullOrEmpty(port))
        {
            return;
        }

        int nPort = int.Parse(port);

        m_pobjTcpClient.Connect(addr, nPort);

        // start sending & recving
        m_bFlagSend = true;
        m_bFlagRecv = true;
    }

    private void DoDisconnect()
    {
        // Clearing m_bFlagSend keeps any moved messages waiting in m_msgQueBuffer instead of
        // passing them to a closed socket.
        m_bFlagSend = false;
        m_bFlagRecv = false;

        m_pobjTcpClient.Disconnect();
    }

    private bool IsConnected()
    {
        return m_pobjTcpClient.isConnected();
    }

    /*
     * Api for send.
     */
    public void Send(Protocol.Message msg)
    {
        // The message is copied at once through Msg, which calls Result, so the caller may Close
        // it right after, as SendHeart does.
        m_msgQue.Enqueue(msg);
    }

    /*
     * Process Msg Thread
     */
    private void ProcessMsg()
    {
        // Each pass handles a pending reconnect, tries to connect if the link is down and allowed,
        // sends queued messages, reads incoming ones, and then sleeps 10 ms.
        while (m_bFlagRun)
        {
            // reconnect
            if (m_bReconnect)
            {
                DoDisconnect();
                m_bReconnect = false;
            }

            if (!IsConnected())
            {
                // auto connect
                if (m_bAutoConnect)
                {
                    // A pass that tries to connect skips sending and receiving; the next pass does
                    // them if the connection came up.
                    DoConnect(UserPassportData.ChatIP, UserPassportData.ChatPort);
                    Thread.Sleep(0);
                    continue; // continue to send remained msg and recv system msg
                }
            }

            // send
            if (m_msgQue.Count() > 0)
            {
                // Count is checked outside the lock and checked again inside. Dequeue takes its
                // own lock inside this one, which a C# lock allows.
                lock (m_msgQue)
                {
                    while (m_msgQue.Count() > 0)
                    {
                        m_msgQueBuffer.Enqueue(m_msgQue.Dequeue());
                    }
                }

                // While m_bFlagSend is false, moved messages stay in m_msgQueBuffer and go out
                // after a later DoConnect sets the flag.
                while (m_bFlagSend && m_msgQueBuffer.Count > 0)
                {
                    Msg msg = m_msgQueBuffer.Dequeue();
                    m_pobjTcpClient.Send(msg.bytes, msg.length);
                }
            }

            // recv
            if (m_bFlagRecv)
            {
                // The return value is not used. A Recv that drops the link clears TcpClient's
                // connected state, so the next pass sees IsConnected() false and reconnects if
                // allowed.
                m_pobjTcpClient.Recv();
            }

            Thread.Sleep(10); // control thread frequency.
        }
    }

    /// <summary>
    /// Acts only when more than 5 seconds of real time have passed since m_fTimer, and then either
    /// sends a heartbeat or goes through Connect. Example: while connected and logged in, a
    /// heartbeat sent at t with no HeartAck by t+5 leaves the queue non-empty, so m_bReconnect is
    /// set. Connect then clears the queue and restarts the timer.
    /// </summary>
    public void Update()
    {
        if (m_bAutoConnect)
        {
            if ((Time.realtimeSinceStartup - m_fTimer) > 5f)
            {
                m_fTimer = Time.realtimeSinceStartup;

                if (IsConnected() && m_bLogined && m_queHearBeatQueue.Count == 0)
                {
                    SendHeart();
                }
                else
                {
                    if (IsConnected() && m_bLogined)
                    {
                        m_bReconnect = true; // heartbeat unanswered, drop the connection
                    }
                    Connect(); // try reconnect
                }
            }
        }
    }

    /// <summary>
    /// Records the send time before queueing so OnHeartAck can match it. size becomes 6 - 4 = 2,
    /// the type bytes only, which is also the value Message.Result writes.
    /// </summary>
    public void SendHeart()
    {
        m_queHearBeatQueue.Enqueue(Time.realtimeSinceStartup);
        Protocol.Heart ack = new Protocol.Heart(0);
        ack.head.size = Marshal.SizeOf(typeof(Protocol.Heart)) - Marshal.SizeOf(ack.head.size.GetType());
        byte[] buffer = Protocol.StructToBytes(ack);
        Protocol.Message msg = new Protocol.Message();
        msg.AddByte(buffer);
        Send(msg);
        msg.Close();
    }

    /// <summary>
    /// Acks are matched to requests by count only: each ack removes the oldest pending timestamp,
    /// and an ack with none pending is only logged.
    /// </summary>
    private bool OnHeartAck(byte[] buffer)
    {
        if (m_queHearBeatQueue.Count == 0)
        {
            DebugLog.LogWarning("Error: HeartBeat ack not respond to a req");
        }
        else
        {
            m_queHearBeatQueue.Dequeue();
        }
        return true;
    }

    /// <summary>
    /// Holds a snapshot of a finished Message. Result is called here to write the length field, and
    /// length is the full packet size including that field.
    /// </summary>
    private class Msg
    {
        public byte[] bytes;
        public int length;
        public Msg(Protocol.Message msg)
        {
            length = msg.Length();
            bytes = new byte[length];
            Array.Copy(msg.Result(), bytes, length);
        }
    }

    private class MsgQue
    {
        /// <summary>
        /// Every MsgQue operation locks this queue, so Send and the worker thread can use it at the
        /// same time.
        /// </summary>
        private Queue<Msg> cachedMsgQue; //双缓冲数据结构

        public MsgQue()
        {
            cachedMsgQue = new Queue<Msg>();
        }

        /// <summary>
        /// The Msg snapshot is built inside the lock, so the Message's bytes are taken before the
        /// call returns.
        /// </summary>
        public void Enqueue(Protocol.Message msg)
        {
            lock (cachedMsgQue)
            {
                Msg nmsg = new Msg(msg);
                cachedMsgQue.Enqueue(nmsg);
            }
        }

        /// <summary>
        /// Returns null on an empty queue instead of throwing.
        /// </summary>
        public Msg Dequeue()
        {
            Msg msg = null;
            lock (cachedMsgQue)
            {
                if (cachedMsgQue.Count > 0)
                {
                    msg = cachedMsgQue.Dequeue();
                }
            }
            return msg;
        }

        public int Count()
        {
            int count = 0;
            lock (cachedMsgQue)
            {
                count = cachedMsgQue.Count;
            }
            return count;
        }

        public void Clear()
        {
            lock (cachedMsgQue)
            {
                cachedMsgQue.Clear();
            }
        }
    }
}
