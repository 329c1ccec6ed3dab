// Stand-in for the game's chat server: a TCP relay on 127.0.0.1 in the message layout of the client's MsgHandler.cs.
// Frame: int32 size of the rest, uint16 type, payload; int = int32, str = int32 byte count + UTF-8.
// Per connection: Uid, nick and channels ("chat_world" for all); messages go to a channel's members or to a Uid.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace StandInServers;

/// <summary>
/// Relays chat over a loopback TCP listener: Start begins accepting, each socket is read on its own
/// task as length-prefixed frames, and Receive handles each frame while holding the lock on the
/// connection list. Receive handles login (100), ping (1), channel join (107), channel messages
/// (110) and private messages (111); a login takes the Uid and channels away from any earlier
/// connection with the same Uid. Push sends the game server's own messages through the same Send.
/// </summary>
public class ChatServer : IDisposable
{
    class Connection
    {
        public Socket Socket;
        public string Uid;
        public string Nick;
        public readonly HashSet<string> Channels = new HashSet<string> { "chat_world" };
    }

    readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
    readonly List<Connection> m_connections = new List<Connection>();

    // Listens on a free port; returns it.
    public int Start()
    {
        m_listener.Start();
        Task.Run(Accept);
        return ((IPEndPoint)m_listener.LocalEndpoint).Port;
    }

    async Task Accept()
    {
        while (true)
        {
            Socket socket;
            try { socket = await m_listener.AcceptSocketAsync(); }
            catch (Exception) { return; }
            var connection = new Connection { Socket = socket };
            lock (m_connections) m_connections.Add(connection);
            _ = Task.Run(() => Serve(connection));
        }
    }

    void Serve(Connection connection)
    {
        try
        {
            using var stream = new NetworkStream(connection.Socket, true);
            var size = new byte[4];
            while (true)
            {
                stream.ReadExactly(size);
                var body = new byte[BitConverter.ToInt32(size)];
                stream.ReadExactly(body);
                int at = 2;
                lock (m_connections) Receive(connection, BitConverter.ToUInt16(body), body, ref at);
            }
        }
        catch (Exception) { }
        lock (m_connections) m_connections.Remove(connection);
    }

    void Receive(Connection from, ushort type, byte[] body, ref int at)
    {
        switch (type)
        {
            case 100:
                ReadString(body, ref at);
                from.Uid = ReadString(body, ref at);
                from.Nick = ReadString(body, ref at);
                foreach (Connection older in m_connections.Where(c => c != from && c.Uid == from.Uid).ToList())
                {
                    Send(older, 5, 1);
                    older.Uid = null;
                    older.Channels.Clear();
                }
                Send(from, 101, 1);
                break;
            case 1:
                Send(from, 2);
                break;
            case 107:
                string channel = ReadString(body, ref at);
                from.Channels.Add(channel);
                Send(from, 108, channel);
                break;
            case 110:
                int channelType = ReadInt(body, ref at);
                channel = ReadString(body, ref at);
                string text = ReadString(body, ref at);
                foreach (Connection member in m_connections.Where(c => c.Channels.Contains(channel)).ToList())
                    Send(member, 112, channelType, from.Uid, from.Nick, channel, text);
                break;
            case 111:
                int targetType = ReadInt(body, ref at);
                string target = ReadString(body, ref at);
                text = ReadString(body, ref at);
                Connection to = m_connections.FirstOrDefault(c => c.Uid == target);
                if (to == null)
                {
                    Send(from, 5, 3);
                    break;
                }
                Send(to, 113, targetType, from.Uid, from.Nick, target, text);
                if (to != from) Send(from, 113, targetType, from.Uid, from.Nick, target, text);
                break;
        }
    }

    // A message from the game server ("php"): 112 {type, text} to a channel's members, 113 {type, text} to a Uid,
    // 117 {text: the seconds of a ban} to a Uid.
    public void Push(ushort message, string to, int type, string text)
    {
        lock (m_connections)
        {
            foreach (Connection c in m_connections.ToList())
            {
                if (message == 112 && c.Channels.Contains(to)) Send(c, 112, type, "php", "php", to, text);
                else if (message == 113 && c.Uid == to) Send(c, 113, type, "php", "php", to, text);
                else if (message == 117 && c.Uid == to) Send(c, 117, text);
            }
        }
    }

    static int ReadInt(byte[] body, ref int at)
    {
        at += 4;
        return BitConverter.ToInt32(body, at - 4);
    }

    static string ReadString(byte[] body, ref int at)
    {
        int count = ReadInt(body, ref at);
        at += count;
        return Encoding.UTF8.GetString(body, at - count, count);
    }

    // Writes a frame of ints and strings.
    void Send(Connection to, ushort type, params object[] fields)
    {
        var payload = new MemoryStream();
        payload.Write(BitConverter.GetBytes(type));
        foreach (object field in fields)
        {
            if (field is int n)
            {
                payload.Write(BitConverter.GetBytes(n));
                continue;
            }
            byte[] bytes = Encoding.UTF8.GetBytes((string)field ?? "");
            payload.Write(BitConverter.GetBytes(bytes.Length));
            payload.Write(bytes);
        }
        byte[] frame = BitConverter.GetBytes((int)payload.Length).Concat(payload.ToArray()).ToArray();
        try { to.Socket.Send(frame); }
        catch (Exception) { m_connections.Remove(to); }
    }

    public void Dispose()
    {
        m_listener.Stop();
        lock (m_connections)
        {
            foreach (Connection c in m_connections) c.Socket.Close();
            m_connections.Clear();
        }
    }
}
