using System.Net.Sockets;
using System.Text;

// Another player of a test: a plain TCP client of the stand-in chat relay, in the layout of MsgHandler.cs. It keeps
// each frame it gets as its type and fields, ints and strings in order ("112 101 1002 Bob chat_world hi").
class ChatClient : IDisposable
{
    readonly System.Net.Sockets.TcpClient m_client = new System.Net.Sockets.TcpClient();
    readonly List<string> m_frames = new List<string>();

    /// <summary>
    /// The reader runs on its own task. The first frame sent is type 100 with a key, the uid and
    /// the nick.
    /// </summary>
    public ChatClient(Host.Player player, string uid, string nick)
    {
        m_client.Connect("127.0.0.1", player.Server.ChatPort);
        Task.Run(Read);
        Send(100, "serverkey", uid, nick);
    }

    /// <summary>
    /// A frame is a 4-byte length, the 2-byte type, then each field in order. An int takes 4 bytes;
    /// a string takes its 4-byte byte count followed by its UTF-8 bytes. BitConverter uses machine
    /// byte order. For example, Send(107, "ab") has a length of 8: 2 for the type, 4 for the count
    /// and 2 for the bytes.
    /// </summary>
    public void Send(ushort type, params object[] fields)
    {
        var frame = new List<byte>(BitConverter.GetBytes(type));
        foreach (object field in fields)
        {
            byte[] bytes = field is int n ? BitConverter.GetBytes(n) : Encoding.UTF8.GetBytes((string)field);
            if (field is string) frame.AddRange(BitConverter.GetBytes(bytes.Length));
            frame.AddRange(bytes);
        }
        // The length is prefixed last, so it counts the type and fields but not itself.
        frame.InsertRange(0, BitConverter.GetBytes(frame.Count));
        m_client.GetStream().Write(frame.ToArray());
    }

    // The frames got so far whose text holds the given part.
    public List<string> Got(string part)
    {
        // Read adds frames from its own task, hence the lock. Got("") returns every frame.
        lock (m_frames) return m_frames.Where(f => f.Contains(part)).ToList();
    }

    void Read()
    {
        try
        {
            var size = new byte[4];
            while (true)
            {
                // Closing the client in Dispose makes this read throw, and the catch then ends the
                // task.
                m_client.GetStream().ReadExactly(size);
                var body = new byte[BitConverter.ToInt32(size)];
                m_client.GetStream().ReadExactly(body);
                var fields = new List<string> { BitConverter.ToUInt16(body).ToString() };
                int at = 2;
                // At most one int is read, right after the type, and none for types whose low byte
                // is 117 or 108. Every later field is read as a string.
                if (body.Length >= at + 4 && body[0] != 117 && body[0] != 108)
                {
                    fields.Add(BitConverter.ToInt32(body, at).ToString());
                    at += 4;
                }
                while (body.Length >= at + 4)
                {
                    int count = BitConverter.ToInt32(body, at);
                    fields.Add(Encoding.UTF8.GetString(body, at + 4, count));
                    at += 4 + count;
                }
                lock (m_frames) m_frames.Add(string.Join(" ", fields));
            }
        }
        catch (Exception) { }
    }

    public void Dispose() => m_client.Close();
}
