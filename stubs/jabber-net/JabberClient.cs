// Stand-in for jabber-net's client side (jabber.client): log on, in-band registration, roster, presence and messages.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using jabber.connection;
using jabber.protocol;
using jabber.protocol.client;
using jabber.protocol.iq;
using jabber.protocol.x;

namespace jabber.client
{
    public delegate void PresenceHandler(object sender, Presence pres);
    public delegate void MessageHandler(object sender, Message msg);
    public delegate void IQHandler(object sender, IQ iq);
    public delegate bool RegisterInfoHandler(object sender, Register register);
    public delegate void RosterItemHandler(object sender, Item ri);
    public delegate void SubscriptionHandler(RosterManager manager, Item ri, Presence pres);
    public delegate void UnsubscriptionHandler(RosterManager manager, Presence pres, ref bool remove);

    public enum AutoSubscriptionHanding { NONE, AllowIfSubscribed }

    /// <summary>
    /// An XMPP client on port 5222 of Server: STARTTLS, SASL PLAIN, bind and session.
    /// </summary>
    public class JabberClient : StanzaStream
    {
        public string Server { get; set; }
        /// <summary>
        /// Left null, the server picks one when the resource is bound.
        /// </summary>
        public string Resource { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool AutoStartTLS { get; set; }
        /// <summary>
        /// Kept only: the client never reconnects by itself.
        /// </summary>
        public float AutoReconnect { get; set; }
        public bool AutoRoster { get; set; }
        public bool AutoPresence { get; set; }
        public bool AutoLogin { get; set; }

        public event bedrock.ObjectHandler OnAuthenticate;
        public event ProtocolHandler OnAuthError;
        public event bedrock.ObjectHandler OnLoginRequired;
        public event RegisterInfoHandler OnRegisterInfo;
        public event IQHandler OnRegistered;
        public event PresenceHandler OnPresence;
        public event MessageHandler OnMessage;
        internal event IQHandler OnIQ;

        private bool tls;
        private bool sasl;
        private bool session;
        private JID registering;
        private string registeringPassword;

        public void Connect()
        {
            tls = false;
            sasl = false;
            Open(Server, 5222);
        }

        /// <summary>
        /// SASL PLAIN with User and Password.
        /// </summary>
        public void Login()
        {
            // The mechanism is not checked against those the server offers; jabber-net picks one
            // from that list.
            string plain = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + User + "\0" + Password));
            Write("<auth xmlns='" + URI.SASL + "' mechanism='PLAIN'>" + plain + "</auth>");
        }

        /// <summary>
        /// Asks for the registration form, lets OnRegisterInfo fill it and sends it; on success
        /// User and Password become the registered ones.
        /// </summary>
        public void Register(JID jid)
        {
            registering = jid;
            Write("<iq type='get' id='reg1' to='" + Escape(jid.Server) + "'><query xmlns='" + URI.REGISTER + "'/></iq>");
        }

        public void Message(string to, string body)
        {
            Write("<message to='" + Escape(to) + "' type='chat'><body>" + Escape(body) + "</body></message>");
        }

        /// <summary>
        /// Asks for the contact's presence; the server adds the contact to the roster.
        /// </summary>
        public void Subscribe(JID to, string nickname, string[] groups)
        {
            // Nickname and groups are ignored, so the roster item is created without a name or
            // groups; jabber-net's Subscribe also sends a roster set that carries them.
            Write("<presence to='" + Escape(to.Bare) + "' type='subscribe'/>");
        }

        public void RemoveRosterItem(JID jid)
        {
            Write("<iq type='set' id='remove'><query xmlns='" + URI.ROSTER + "'><item jid='" + Escape(jid.Bare) + "' subscription='remove'/></query></iq>");
        }

        protected override void Dispatch(XmlElement el)
        {
            switch (el.LocalName)
            {
                case "features":
                    Features(el);
                    break;
                case "proceed":
                    tls = true;
                    StartTls();
                    break;
                case "success":
                    sasl = true;
                    Restart();
                    break;
                case "failure":
                    if (el.NamespaceURI == URI.SASL)
                        OnAuthError?.Invoke(this, el);
                    break;
                case "presence":
                    OnPresence?.Invoke(this, (Presence)el);
                    break;
                case "message":
                    OnMessage?.Invoke(this, (Message)el);
                    break;
                case "iq":
                    Iq((IQ)el);
                    break;
            }
        }

        private void Features(XmlElement features)
        {
            if (AutoStartTLS && !tls && features["starttls", URI.TLS] != null)
                Write("<starttls xmlns='" + URI.TLS + "'/>");
            else if (!sasl && AutoLogin)
                Login();
            else if (!sasl)
                OnLoginRequired?.Invoke(this);
            else
            {
                session = features["session", URI.SESSION] != null;
                Write("<iq type='set' id='bind'><bind xmlns='" + URI.BIND + "'>" +
                      (Resource == null ? "" : "<resource>" + Escape(Resource) + "</resource>") + "</bind></iq>");
            }
        }

        private void Iq(IQ iq)
        {
            switch (iq.GetAttribute("id"))
            {
                case "bind":
                    Resource = new JID(iq["bind", URI.BIND]["jid", URI.BIND].InnerText).Resource;
                    if (session)
                        Write("<iq type='set' id='session'><session xmlns='" + URI.SESSION + "'/></iq>");
                    else
                        Authenticated();
                    break;
                case "session":
                    Authenticated();
                    break;
                case "reg1":
                    Register form = iq["query", URI.REGISTER] as Register;
                    if (iq.Type != IQType.result || form == null)
                        OnRegistered?.Invoke(this, iq);
                    else if (OnRegisterInfo == null || OnRegisterInfo(this, form))
                    {
                        registeringPassword = form.Password;
                        // Only the user part of the jid given to Register and the form's password
                        // go out, so any other field the handler filled in, or a changed username,
                        // is dropped; jabber-net sends the whole filled form back.
                        Write("<iq type='set' id='reg2' to='" + Escape(registering.Server) + "'><query xmlns='" + URI.REGISTER + "'><username>" +
                              Escape(registering.User) + "</username><password>" + Escape(form.Password) + "</password></query></iq>");
                    }
                    break;
                case "reg2":
                    if (iq.Type == IQType.result)
                    {
                        User = registering.User;
                        Password = registeringPassword;
                    }
                    OnRegistered?.Invoke(this, iq);
                    break;
                default:
                    OnIQ?.Invoke(this, iq);
                    break;
            }
        }

        private void Authenticated()
        {
            IsAuthenticated = true;
            OnAuthenticate?.Invoke(this);
            if (AutoRoster)
                Write("<iq type='get' id='roster'><query xmlns='" + URI.ROSTER + "'/></iq>");
            if (AutoPresence)
                Write("<presence/>");
        }
    }

    /// <summary>
    /// Keeps the roster from the roster result and pushes, and answers subscription requests.
    /// </summary>
    public class RosterManager
    {
        private JabberClient stream;
        private readonly Dictionary<string, Item> items = new Dictionary<string, Item>();

        public event bedrock.ObjectHandler OnRosterBegin;
        public event RosterItemHandler OnRosterItem;
        public event bedrock.ObjectHandler OnRosterEnd;
        public event SubscriptionHandler OnSubscription;
        public event UnsubscriptionHandler OnUnsubscription;

        public AutoSubscriptionHanding AutoAllow { get; set; }

        public JabberClient Stream
        {
            get { return stream; }
            set
            {
                stream = value;
                stream.OnIQ += GotIQ;
                stream.OnPresence += GotPresence;
            }
        }

        /// <summary>
        /// The roster result comes between OnRosterBegin and OnRosterEnd; a push only raises
        /// OnRosterItem and is acknowledged.
        /// </summary>
        private void GotIQ(object sender, IQ iq)
        {
            XmlElement query = iq["query", URI.ROSTER];
            if (query == null || (iq.Type != IQType.result && iq.Type != IQType.set))
                return;
            bool result = iq.Type == IQType.result;
            if (result)
            {
                items.Clear();
                OnRosterBegin?.Invoke(this);
            }
            foreach (XmlNode node in query.ChildNodes)
            {
                Item item = node as Item;
                if (item == null)
                    continue;
                if (item.Subscription == Subscription.remove)
                    items.Remove(item.JID.Bare);
                else
                    items[item.JID.Bare] = item;
                OnRosterItem?.Invoke(this, item);
            }
            if (result)
                OnRosterEnd?.Invoke(this);
            else
                stream.Write("<iq type='result' id='" + StanzaStream.Escape(iq.GetAttribute("id")) + "'/>");
        }

        private void GotPresence(object sender, Presence pres)
        {
            if (pres.Type == PresenceType.subscribe)
            {
                Item item;
                items.TryGetValue(pres.From.Bare, out item);
                bool subscribed = item != null && (item.Subscription == Subscription.to || item.Subscription == Subscription.both);
                if (AutoAllow == AutoSubscriptionHanding.AllowIfSubscribed && subscribed)
                    ReplyAllow(pres);
                else
                    OnSubscription?.Invoke(this, item, pres);
            }
            else if (pres.Type == PresenceType.unsubscribe)
            {
                // The contact stays on the roster unless the handler asks for its removal.
                bool remove = false;
                OnUnsubscription?.Invoke(this, pres, ref remove);
                if (remove)
                    stream.RemoveRosterItem(pres.From);
            }
        }

        public void ReplyAllow(Presence pres)
        {
            stream.Write("<presence to='" + StanzaStream.Escape(pres.From.Bare) + "' type='subscribed'/>");
        }

        public void ReplyDeny(Presence pres)
        {
            stream.Write("<presence to='" + StanzaStream.Escape(pres.From.Bare) + "' type='unsubscribed'/>");
        }
    }

    /// <summary>
    /// Tracks which full jids are available from the presences seen on the stream.
    /// </summary>
    public class PresenceManager
    {
        private JabberClient stream;
        private readonly HashSet<string> available = new HashSet<string>();

        public JabberClient Stream
        {
            get { return stream; }
            set
            {
                stream = value;
                stream.OnPresence += GotPresence;
                stream.OnDisconnect += delegate { available.Clear(); };
            }
        }

        private void GotPresence(object sender, Presence pres)
        {
            if (pres.Type == PresenceType.available)
                available.Add(pres.From.ToString());
            else if (pres.Type == PresenceType.unavailable)
                available.RemoveWhere(j => Matches(j, pres.From));
        }

        /// <summary>
        /// A bare jid is available when any of its resources is.
        /// </summary>
        public bool IsAvailable(JID jid)
        {
            foreach (string j in available)
            {
                if (Matches(j, jid))
                    return true;
            }
            return false;
        }

        // A bare jid stands for all its resources; a full jid for itself only.
        private static bool Matches(string seen, JID jid)
        {
            return jid.Resource == null ? new JID(seen).Bare == jid.Bare : seen == jid.ToString();
        }
    }
}
