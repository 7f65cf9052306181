// Stand-in for jabber-net's stream layer (bedrock, jabber.connection): one XMPP client stream over TCP with STARTTLS, read on a background thread.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using jabber.protocol;
using jabber.protocol.x;

namespace bedrock
{
    public delegate void ObjectHandler(object sender);
    public delegate void TextHandler(object sender, string txt);
    public delegate void ExceptionHandler(object sender, Exception ex);
}

namespace jabber.connection
{
    public delegate void StanzaStreamHandler(object sender, StanzaStream stream);

    /// <summary>
    /// Connects on a background thread, parses each top-level element of the server's stream and
    /// hands it to Dispatch; every event is raised from that thread.
    /// </summary>
    public abstract class StanzaStream
    {
        public event StanzaStreamHandler OnConnect;
        public event bedrock.ObjectHandler OnDisconnect;
        public event bedrock.ExceptionHandler OnError;
        public event bedrock.TextHandler OnReadText;
        public event bedrock.TextHandler OnWriteText;

        public bool IsAuthenticated { get; protected set; }

        private string host;
        private int port;
        private TcpClient tcp;
        private Stream stream;
        private volatile bool closing;
        private bool restart;
        private string streamError;
        private readonly object writeLock = new object();

        protected abstract void Dispatch(XmlElement el);

        /// <summary>
        /// Returns at once; the connection and the stream are set up on the reader thread.
        /// </summary>
        protected void Open(string host, int port)
        {
            this.host = host;
            this.port = port;
            closing = false;
            streamError = null;
            tcp = null;
            Thread reader = new Thread(Run);
            reader.IsBackground = true;
            reader.Start();
        }

        private void Run()
        {
            Exception error = null;
            TcpClient client = null;
            try
            {
                client = new TcpClient(host, port);
                tcp = client;
                stream = client.GetStream();
                // Close may come before the connection is made; the stream is then never started.
                if (!closing)
                    OnConnect?.Invoke(this, this);
                while (!closing)
                {
                    restart = false;
                    ReadStream();
                    if (!restart)
                        break;
                }
                if (!closing)
                    error = new IOException("The server closed the stream" + (streamError == null ? "" : ": " + streamError));
            }
            catch (Exception ex)
            {
                if (!closing)
                    error = ex;
            }
            client?.Close();
            // A connection opened meanwhile from a handler keeps its own state.
            if (tcp == client)
            {
                closing = true;
                IsAuthenticated = false;
            }
            if (error != null)
                OnError?.Invoke(this, error);
            OnDisconnect?.Invoke(this);
        }

        private void ReadStream()
        {
            Write("<?xml version='1.0'?><stream:stream xmlns='" + URI.CLIENT + "' xmlns:stream='" + URI.STREAM +
                  "' to='" + Escape(host) + "' version='1.0'>");
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            XmlReader reader = XmlReader.Create(new TextTap(this, stream), settings);
            // Stops right after a stanza that asks for a restart: the server sends nothing more on
            // this stream, so reading on would block.
            while (!restart && reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element || reader.Depth != 1)
                    continue;
                ElementFactory doc = new ElementFactory();
                using (XmlReader stanza = reader.ReadSubtree())
                    doc.Load(stanza);
                XmlElement el = doc.DocumentElement;
                if (el.NamespaceURI == URI.STREAM && el.LocalName == "error")
                    streamError = el.FirstChild?.LocalName;
                else
                    Dispatch(el);
            }
        }

        /// <summary>
        /// Starts a new stream on the same connection once the current element is handled.
        /// </summary>
        protected void Restart()
        {
            restart = true;
        }

        protected void StartTls()
        {
            SslStream ssl = new SslStream(stream);
            ssl.AuthenticateAsClient(host);
            stream = ssl;
            restart = true;
        }

        public void Write(string text)
        {
            try
            {
                Send(text);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, ex);
            }
        }

        private void Send(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            lock (writeLock)
                stream.Write(bytes, 0, bytes.Length);
            OnWriteText?.Invoke(this, text);
        }

        /// <summary>
        /// Ends the stream; the reader thread then raises OnDisconnect.
        /// </summary>
        public void Close()
        {
            if (closing)
                return;
            closing = true;
            IsAuthenticated = false;
            TcpClient client = tcp;
            if (client == null)
                return;
            try
            {
                Send("</stream:stream>");
            }
            catch (Exception)
            {
                // the reader thread may have ended the connection already
            }
            client.Close();
        }

        protected internal static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        /// <summary>
        /// Passes the bytes read through to the XML reader and raises OnReadText with their text.
        /// </summary>
        private class TextTap : Stream
        {
            private readonly StanzaStream owner;
            private readonly Stream inner;
            private readonly Decoder decoder = Encoding.UTF8.GetDecoder();

            public TextTap(StanzaStream owner, Stream inner)
            {
                this.owner = owner;
                this.inner = inner;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int read = inner.Read(buffer, offset, count);
                char[] chars = new char[read];
                int n = decoder.GetChars(buffer, offset, read, chars, 0);
                if (n > 0)
                    owner.OnReadText?.Invoke(owner, new string(chars, 0, n));
                return read;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
