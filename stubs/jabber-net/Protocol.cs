// Stand-in for jabber-net's addresses and stanzas (jabber, jabber.protocol.*): typed XML elements for what the client reads.
using System;
using System.Xml;

namespace jabber
{
    /// <summary>
    /// An XMPP address: user@server/resource, user and resource optional.
    /// </summary>
    public class JID
    {
        /// <summary>
        /// Parts are kept exactly as given, with no check and no stringprep folding. jabber-net's
        /// JID normalises them and throws on a malformed address.
        /// </summary>
        public JID(string jid)
        {
            int slash = jid.IndexOf('/');
            if (slash >= 0)
            {
                Resource = jid.Substring(slash + 1);
                jid = jid.Substring(0, slash);
            }
            int at = jid.IndexOf('@');
            if (at >= 0)
            {
                User = jid.Substring(0, at);
                jid = jid.Substring(at + 1);
            }
            Server = jid;
        }

        public JID(string user, string server, string resource)
        {
            User = user;
            Server = server;
            Resource = resource;
        }

        public string User { get; private set; }
        public string Server { get; private set; }
        public string Resource { get; private set; }

        public string Bare
        {
            get { return User == null ? Server : User + "@" + Server; }
        }

        /// <summary>
        /// Only ToString is overridden, so two JIDs with the same address compare by reference
        /// here. jabber-net's JID compares them by value.
        /// </summary>
        public override string ToString()
        {
            return Resource == null ? Bare : Bare + "/" + Resource;
        }

        public static implicit operator string(JID jid)
        {
            return jid == null ? null : jid.ToString();
        }

        public static implicit operator JID(string jid)
        {
            return jid == null ? null : new JID(jid);
        }
    }
}

namespace jabber.protocol
{
    public delegate void ProtocolHandler(object sender, XmlElement rp);

    /// <summary>
    /// Builds the typed element for each stanza and query the client reads.
    /// </summary>
    internal class ElementFactory : XmlDocument
    {
        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            switch (namespaceURI + " " + localName)
            {
                case x.URI.CLIENT + " presence": return new client.Presence(prefix, localName, namespaceURI, this);
                case x.URI.CLIENT + " message": return new client.Message(prefix, localName, namespaceURI, this);
                case x.URI.CLIENT + " iq": return new client.IQ(prefix, localName, namespaceURI, this);
                case x.URI.CLIENT + " error": return new client.Error(prefix, localName, namespaceURI, this);
                case x.URI.ROSTER + " item": return new iq.Item(prefix, localName, namespaceURI, this);
                case x.URI.REGISTER + " query": return new iq.Register(prefix, localName, namespaceURI, this);
            }
            return base.CreateElement(prefix, localName, namespaceURI);
        }
    }
}

namespace jabber.protocol.x
{
    /// <summary>
    /// Namespaces of the stream and of its extensions.
    /// </summary>
    internal static class URI
    {
        public const string CLIENT = "jabber:client";
        public const string STREAM = "http://etherx.jabber.org/streams";
        public const string TLS = "urn:ietf:params:xml:ns:xmpp-tls";
        public const string SASL = "urn:ietf:params:xml:ns:xmpp-sasl";
        public const string BIND = "urn:ietf:params:xml:ns:xmpp-bind";
        public const string SESSION = "urn:ietf:params:xml:ns:xmpp-session";
        public const string STANZAS = "urn:ietf:params:xml:ns:xmpp-stanzas";
        public const string ROSTER = "jabber:iq:roster";
        public const string REGISTER = "jabber:iq:register";
    }
}

namespace jabber.protocol.client
{
    public enum PresenceType { available, unavailable, subscribe, subscribed, unsubscribe, unsubscribed, probe, error }

    public enum IQType { get, set, result, error }

    public class Packet : XmlElement
    {
        internal Packet(string prefix, string localName, string ns, XmlDocument doc) : base(prefix, localName, ns, doc)
        {
        }

        public JID From
        {
            get { return HasAttribute("from") ? new JID(GetAttribute("from")) : null; }
        }

        public override string ToString()
        {
            return OuterXml;
        }
    }

    public class Presence : Packet
    {
        internal Presence(string prefix, string localName, string ns, XmlDocument doc) : base(prefix, localName, ns, doc)
        {
        }

        public PresenceType Type
        {
            get { return HasAttribute("type") ? Enum.Parse<PresenceType>(GetAttribute("type")) : PresenceType.available; }
        }

        public string Status
        {
            get { return this["status"]?.InnerText; }
        }
    }

    public class Message : Packet
    {
        internal Message(string prefix, string localName, string ns, XmlDocument doc) : base(prefix, localName, ns, doc)
        {
        }

        public string Body
        {
            get { return this["body"]?.InnerText; }
        }
    }

    public class IQ : Packet
    {
        internal IQ(string prefix, string localName, string ns, XmlDocument doc) : base(prefix, localName, ns, doc)
        {
        }

        public IQType Type
        {
            get { return Enum.Parse<IQType>(GetAttribute("type")); }
        }

        public Error Error
        {
            get { return this["error"] as Error; }
        }
    }

    public class Error : XmlElement
    {
        internal Error(string prefix, string localName, string ns, XmlDocument doc) : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// The name of the stanza error's condition element, e.g. "conflict".
        /// </summary>
        public string Condition
        {
            get
            {
                foreach (XmlNode n in ChildNodes)
                {
                    if (n.NamespaceURI == x.URI.STANZAS && n.LocalName != "text")
                        return n.LocalName;
                }
                return null;
            }
        }
    }
}

namespace jabber.protocol.iq
{
    public enum Subscription { to, from, both, none, remove }

    public enum Ask { NONE, subscribe, unsubscribe }

    /// <summary>
    /// One roster item.
    /// </summary>
    public class Item : XmlElement
    {
        internal Item(string prefix, string localName, string ns, XmlDocument doc) : base(prefix, localName, ns, doc)
        {
        }

        public JID JID
        {
            get { return new JID(GetAttribute("jid")); }
        }

        public Subscription Subscription
        {
            get { return HasAttribute("subscription") ? Enum.Parse<Subscription>(GetAttribute("subscription")) : Subscription.none; }
        }

        public Ask Ask
        {
            get { return HasAttribute("ask") ? Enum.Parse<Ask>(GetAttribute("ask")) : Ask.NONE; }
        }
    }

    /// <summary>
    /// The in-band registration form (XEP-0077).
    /// </summary>
    public class Register : XmlElement
    {
        internal Register(string prefix, string localName, string ns, XmlDocument doc) : base(prefix, localName, ns, doc)
        {
        }

        public string Password
        {
            get { return this["password"]?.InnerText; }
            set
            {
                XmlElement password = this["password"] ?? (XmlElement)AppendChild(OwnerDocument.CreateElement("password", NamespaceURI));
                password.InnerText = value;
            }
        }
    }
}
