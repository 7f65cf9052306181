using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Xml;
using jabber;
using jabber.connection;
using jabber.protocol;
using jabber.protocol.client;
using jabber.protocol.iq;
using jabber.protocol.x;
using jabber.client;

namespace FenveRix
{
    /// <summary>
    /// This is the root class for FenveRix.  With this class users can
    /// perform simple chat communication with other users.  In order to use
    /// these features a number of events must be subscribed to.  This object
    /// communicates with the chat server through a jabber client and a jabber lib.
    /// </summary>
    public class BrinonoCommunity
    {
        public BrinonoCommunity()
        {
        }

        #region BrinonoComm Events

        /// <summary>
        /// Notifies the caller that the login request was processed.
        /// </summary>
        public delegate void LoginResultEvent(LoginResult result);

        /// <summary>
        /// Notifies the caller that an authentication occurred.
        /// </summary>
        public delegate void AuthenticationEvent(LoginResult result);

        /// <summary>
        /// Notifies the caller that an authentication error occurred.
        /// </summary>
        public delegate void AuthenticationErrorEvent(LoginResult result);

        /// <summary>
        /// Notifies the caller that the roster reading process started.
        /// </summary>
        public delegate void RosterBeginEvent();

        /// <summary>
        /// Notifies the caller that the roster reading process ended.
        /// </summary>
        public delegate void RosterEndEvent();

        /// <summary>
        /// Notifies the caller that an instant message was received.  This is an
        /// event that needs to be updated if you want to send or display instant
        /// messages.
        /// </summary>
        public delegate void InstantMessageEvent(ChatUser user, string msg, ChatUser inviter, bool invite, bool group);

        /// <summary>
        /// Notifies the caller that roster information for a given user is needed.
        /// </summary>
        public delegate void RosterInfoQueryEvent(ChatUser user);

        /// <summary>
        /// Notifies the caller that the chat engine is needing to look up a user's
        /// display name as opposed to the login name.
        /// </summary>
        public delegate void LoginNameQueryEvent(ChatUser user);

        /// <summary>
        /// Notifies the caller that a user has changed their status.
        /// </summary>
        public delegate void UpdateStatusEvent(ChatUser user, string message, bool online);

        /// <summary>
        /// Notifies the caller that a user has updated their game info.
        /// </summary>
        public delegate void UpdateGamingInfoEvent(ChatUser user);

        /// <summary>
        /// Notifies the caller that an achievement status event has been received.
        /// </summary>
        public delegate void AchievementEvent(ChatUser user, string message, int achievementId);

        /// <summary>
        /// Notifies the caller that an invitation has been received and is awaiting
        /// approval by the user.
        /// </summary>
        public delegate void InviteReceivedEvent(ChatUser user, string message);

        /// <summary>
        /// Notifies the caller that an invite queued up them has been resolved.
        /// </summary>
        public delegate void InviteOutcomeReceivedEvent(ChatUser user, bool accepted);

        /// <summary>
        /// Notifies the caller when a room creation request has been confirmed.
        /// </summary>
        public delegate void RoomCreationConfirmEvent(string jidRoom, bool result);

        /// <summary>
        /// Notifies the caller when group chat has been established or destroyed.
        /// </summary>
        public delegate void UpdateGroupStatusEvent(Jid room, string role, string affiliation, bool online, bool creationFailed);

        /// <summary>
        /// Notifies the caller when a user has been removed from its roster.
        /// </summary>
        public delegate void RemoveFromRosterEvent(ChatUser user);

        /// <summary>
        /// Notifies the caller when the client has been connected or
        /// disconnected from the chat server.
        /// </summary>
        public delegate void ConnectionUpdateEvent(bool connected);

        /// <summary>
        /// Notifies the caller when a user has been added to its roster.
        /// This functionality needs to be caught and managed if a client
        /// wants to display a list of their online buddies along with
        /// each user's status.
        /// </summary>
        public delegate void AddToRosterEvent(ChatUser user, Subscription type);

        /// <summary>
        /// Notifies the caller when a string was received from the server.
        /// Mainly used for debugging purposes.
        /// </summary>
        public delegate void ReadStreamEvent(string txt);

        /// <summary>
        /// Notifies the caller when a string was sent to the server.
        /// Mainly used for debugging purposes.
        /// </summary>
        public delegate void WriteStreamEvent(string txt);

        /// <summary>
        /// Notifies the caller when an error of some kind has occurred.
        /// Mainly used for debugging purposes.
        /// </summary>
        public delegate void ErrorEvent(string err);

        #region Event Declarations

        private string loggedInUserName = "";
        private Hashtable invites = new Hashtable();
        private string regerror = "";

        public event LoginResultEvent LoginResultHandler;
        public event InstantMessageEvent InstantMessageHandler;
        public event RoomCreationConfirmEvent RoomCreationConfirmHandler;
        public event AddToRosterEvent AddToRosterHandler;
        public event UpdateStatusEvent UpdateStatusHandler;
        public event InviteReceivedEvent InviteReceivedHandler;
        public event InviteOutcomeReceivedEvent InviteOutcomeReceivedHandler;
        public event UpdateGroupStatusEvent UpdateGroupStatusHandler;
        public event RemoveFromRosterEvent RemoveFromRosterHandler;
        public event RosterInfoQueryEvent RosterInfoQueryHandler;
        public event LoginNameQueryEvent LoginNameQueryHandler;
        public event UpdateGamingInfoEvent UpdateGamingInfoHandler;
        public event AchievementEvent AchievementHandler;
        public event AuthenticationEvent AuthenticationHandler;
        public event AuthenticationErrorEvent AuthenticationErrorHandler;
        public event RosterBeginEvent RosterBeginHandler;
        public event RosterEndEvent RosterEndHandler;
        public event ConnectionUpdateEvent ConnectionUpdateHandler;
        public event ReadStreamEvent ReadStreamHandler;
        public event WriteStreamEvent WriteStreamHandler;
        public event ErrorEvent ErrorHandler;

        #endregion

        #endregion

        #region Member Variables

        string loginerror = "";

        public string Server = "chat.example";
        public string Resource = "ingame";

        private bool debugMode = false;

        private UserManager userManager;
        private JabberClient client;
        private RosterManager rosterMgr;
        private PresenceManager prMgr;

        private const string LOG_PREPEND = "BrinonoComm: ";
        private const string NOTIFICATION_PREPEND = "NOTIFY: ";

        private string password = "";
        private string requestedUsername = "";
        #endregion

        #region Properties

        /// <summary>
        /// If this property is set to true then the library
        /// will print out a log of what is happening while
        /// connected to the server.  You can plug-in to
        /// the ReadStreamHandler and WriteStreamHandler events
        /// to grab information of what is transmitted to and
        /// from the server.
        /// </summary>
        public bool DebugMode
        {
            get { return debugMode; }
            set { debugMode = value; }
        }

        /// <summary>
        /// If an error occurred with regards to creating a user
        /// this propery will contain the error message.
        /// </summary>
        public string RegError
        {
           get {return regerror;}
           set {regerror = value;}
        }

        /// <summary>
        /// If an error occured with the login this string will
        /// contain the error.
        /// </summary>
        public string LogInError
        {
            get {return loginerror;}
            set {loginerror = value;}
        }

        #endregion

        /// <summary>
        /// Utility function that converts jabber subscriptions into
        /// the library's subscriptions.
        /// </summary>
        /// <param name="jsub">jabber.protocol.iq subscription</param>
        /// <returns></returns>
        public static Subscription JabberSubToBrinonoSub(jabber.protocol.iq.Subscription jsub)
        {
            // Values outside the five mapped ones fall back to None.
            switch (jsub)
            {
                case jabber.protocol.iq.Subscription.both:
                    return Subscription.Both;
                case jabber.protocol.iq.Subscription.from:
                    return Subscription.From;
                case jabber.protocol.iq.Subscription.none:
                    return Subscription.None;
                case jabber.protocol.iq.Subscription.remove:
                    return Subscription.Remove;
                case jabber.protocol.iq.Subscription.to:
                    return Subscription.To;
                default:
                    return Subscription.None;
            }
        }

        #region Student Interface
        /// <summary>
        /// This must be called before any use of the chat engine will occur.
        /// This initializes the chat client against the server.
        /// </summary>
        /// <param name="attemptCOM">Not used.</param> 
        /// <returns>True</returns>
        public bool InitializeBrinonoChat(bool attemptCOM)
        {
            // Every Proxy method dereferences userManager or client, so this method must run
            // before any of them or they throw NullReferenceException.
            userManager = new UserManager();

            client = new JabberClient();

            client.Server = this.Server;
            client.AutoStartTLS = true;
            // AutoReconnect is set to -1 so the jabber-net client does not reconnect on its own
            // after a drop; the host gets ConnectionUpdateHandler(false) and decides what to do
            // next.
            client.AutoReconnect = -1;

            // AutoRoster and AutoPresence make the client fetch the roster and announce presence
            // right after authentication, which is what drives OnGetRosterBegin, OnGetRosterItem
            // and OnGetRosterEnd.
            client.AutoRoster = true;
            client.AutoPresence = true;

            rosterMgr = new RosterManager();
            // The roster and presence managers only see stanzas once their Stream is set to this
            // client, so this has to happen before Connect is called.
            rosterMgr.Stream = client;

            prMgr = new PresenceManager();
            prMgr.Stream = client;

            // Callbacks are wired here, once per initialization, so DebugMode must already be true
            // at this point for the raw read and write text events to be hooked up. Calling this
            // method again builds a new client and drops the old handlers.
            SetupCallbacks();

            return true;
        }

        public void SetAutoStartTLS(bool tls)
        {
            // Does nothing before InitializeBrinonoChat, and has to be called before ProxyLogOn
            // or ProxyRegister to affect the next connection.
            if (client != null)
                client.AutoStartTLS = tls;
        }


        /// <summary>
        /// Logs stuff that happens when in debug mode.
        /// </summary>
        private void BrinonoLog(String log)
        {
            //if not in debugging mode then do nothing
            if (!debugMode)
                return;

            Console.WriteLine(BrinonoCommunity.LOG_PREPEND + log);
        }

        /// <summary>
        /// Logs on to the chat server with the supplied credentials.
        /// </summary>
        /// <param name="username">User name to log on with.</param> 
        /// <param name="password">User password.</param>
        public void ProxyLogOn(string username, string password)
        {
            // With AutoLogin on, the client authenticates by itself after connecting; the outcome
            // arrives through OnGetAuthenticate or OnGetAuthError.
            client.AutoLogin = true;
            client.User = username;
            client.Password = password;
        
            client.Connect();
        }

        public void ProxyRegister(string username, string password, string email, int fbuid)
        {
            // AutoLogin is turned off so that, once connected, the client raises OnLoginRequired
            // instead of logging in, and that callback starts registration with requestedUsername.
            client.AutoLogin = false;
            // These fields are stored before Connect, as OnLoginRequired and OnRegisterInfo read
            // them on the client's own thread once the stream is up.
            requestedUsername = username;
            this.password = password;
            client.Connect();
        }

        /// <summary>
        /// Tells the caller whether the com objects were loaded or not.
        /// </summary>
        public bool ProxyIsUsingCOM()
        {
            return false;
        }

        /// <summary>
        /// Checks to see whether or not we have logged into the
        /// chat server.
        /// </summary>
        public bool ProxyIsLoggedOn()
        {
            return client.IsAuthenticated;
        }

        /// <summary>
        /// Checks to see where a specific user is logged into the chat server or not.
        /// </summary>
        public bool ProxyIsUserLoggedIn(ChatUser user)
        {
            return userManager.IsLoggedIn(user);
        }

        /// <summary>
        /// Gets the user name the client logs on with.
        /// </summary>
        public string ProxyGetBrinonoUserName()
        {
            return client.User;
        }

        /// <summary>
        /// Updates the user's online status text.  Currently does nothing.
        /// </summary>
        /// <param name="onlineStatus">Description for what a user is doing.</param>
        /// <param name="online">True if online.</param>
        public void ProxyUpdateOnlineStatusInfo(string onlineStatus, bool online)
        {
           }

        /// <summary>
        /// Updates the information about the game the user is playing.
        /// Currently does nothing.
        /// </summary>
        /// <param name="mapName">Name of the map the user is on.</param>
        /// <param name="serverLocation">Location that server is physically located.</param>
        /// <param name="hostName">Name of the host owning the current zone.</param>
        /// <param name="playerName">Display name of the user.</param>
        /// <param name="gameName">Name of the game the user is playing.</param>
        /// <param name="gameSessionId">Current game session Id.</param>
        /// <param name="serverId">Game server the user is on.</param>
        public void ProxyUpdateGameInfo(string mapName, string serverLocation, string hostName, string playerName, string gameName, int gameSessionId, int serverId)
        {
        }

        /// <summary>
        /// Sets the game whose events the user subscribes to.  Currently does nothing.
        /// </summary>
        public void ProxySetActiveGame(string game)
        {
        }

        /// <summary>
        /// Kills the connection with the chat server.
        /// </summary>
        public void ProxyLogOff()
        {
            client.Close();
        }

        /// <summary>
        /// Sends an instant message to the desired user.
        /// </summary>
        /// <param name="message">The body of the message</param>
        /// <param name="user">Target user for the message.</param>
        /// <param name="group">Whether or not the message is being sent to a specific user
        /// or to a group of some kind.</param>
        public void ProxySendInstantMessage(string message, Jid user, bool group)
        {
            // Messages always go to the bare jid without a resource, so the server picks the
            // recipient's session; the group flag has no effect on the send.
            client.Message(user.GetJidNoResource(), message);
        }

        /// <summary>
        /// Notifies the chat server that this application connected.
        /// Currently does nothing.
        /// </summary>
        public void ProxyAppConnect()
        {
        }

        /// <summary>
        /// Notifies the chat server that this application disconnected.
        /// Currently does nothing.
        /// </summary>
        public void ProxyAppDisconnect()
        {
        }

        /// <summary>
        /// Requests the login name.  Currently does nothing.
        /// </summary>
        public void ProxyRequestLoginName()
        {
        }

        /// <summary>
        /// Adds a user to the roster of the logged in user by
        /// requesting a subscription.
        /// </summary>
        /// <param name="user">User jid to add.</param>
        /// <param name="message">Message to send for the request.</param>
        public void ProxyAddUserToRoster(string user, string message)
        {
            // The user is created if unknown so the invitation flag can be recorded on it before
            // the subscription request goes out.
            ChatUser cu = userManager.GetUser(new Jid(user), true);

            ProxyConfirmSubscription(cu.GetJid(), true, true);
        }

        /// <summary>
        /// Removes a user from the roster.
        /// </summary>
        /// <param name="user">User to remove from roster.</param>
        public void ProxyRemoveUserFromRoster(Jid user)
        {
            client.RemoveRosterItem(user.GetJidNoResource());
        }

        /// <summary>
        /// Allows us to accept buddy requests.
        /// </summary>
        /// <param name="jid">Jid of the user that requested the subscription.</param>
        /// <param name="subscribe">True to accept, false to reject.</param>
        /// <param name="askForSubscription">Not used.</param>
        public void ProxyConfirmSubscription(Jid jid, bool subscribe, bool askForSubscription)
        {
            ChatUser cu = userManager.GetUser(jid, true);

            // The invitation-sent flag is set before the branch, so it is set even when a pending
            // invite is being denied.
            cu.Subscribe();

            //answer a pending invite, otherwise request a new subscription
            if (invites.ContainsKey(cu))
            {
                if (subscribe)
                {
                    // Accepting replies to the stored presence stanza and then subscribes back, so
                    // both directions end up subscribed.
                    rosterMgr.ReplyAllow((Presence)invites[cu]);
                    // JID is the jabber-net type while Jid is this library's type; the bare form
                    // is used so the subscription is not tied to one resource.
                    client.Subscribe(new JID(jid.GetJidNoResource()), null, null);
                }
                else
                {
                    rosterMgr.ReplyDeny((Presence)invites[cu]);
                }
                // The request is answered, so it is not replied to again.
                invites.Remove(cu);
            }
            else
            {
                // When no invite is pending, this only requests a subscription to the other user's
                // presence.
                client.Subscribe(new JID(jid.GetJidNoResource()), null, null);
            }
        }

        /// <summary>
        /// Creates a group chat room.  Currently does nothing.
        /// </summary>
        /// <param name="roomName"></param>
        public void ProxyCreateGroupChat(string roomName)
        {
        }

        /// <summary>
        /// Joins a group chat room.  Currently does nothing.
        /// </summary>
        public void ProxyJoinExistingGroupChat(Jid room)
        {
        }

        /// <summary>
        /// Leaves a group chat room.  Currently does nothing.
        /// </summary>
        public void ProxyLeaveGroupChat(Jid room)
        {
        }

        /// <summary>
        /// Invites a user to a group chat.  Currently does nothing.
        /// </summary>
        public void ProxySendGroupChatInvite(Jid room, Jid invitee)
        {
        }

        /// <summary>
        /// Returns a user based on the supplied user id.
        /// </summary>
        public ChatUser GetUser(int id)
        {
            return userManager.GetUser(id);
        }

        /// <summary>
        /// Returns a user based on the supplied user Jid.
        /// </summary>
        public ChatUser GetUser(string user)
        {
            return userManager.GetUser(new Jid(user), false);
        }

        /// <summary>
        /// Returns a user based on the jid for the supplied user.  This
        /// differs from the getUser by name function because this actually
        /// creates the user object at this point, if the object doesn't
        /// already exist.
        /// </summary>
        public ChatUser CreateUser(string user)
        {
            return userManager.GetUser(new Jid(user), true);
        }

        /// <summary>
        /// Kills the communication object and logs off.
        /// </summary>
        public void ShutdownBrinonoChat()
        {
            if (client != null)
                client.Close();
        }

        /// <summary>
        /// Returns the list of all known chat users.
        /// </summary>
        public List<ChatUser> GetCurrentUserList()
        {
            return userManager.Users;
        }

        /// <summary>
        /// Returns the user object for the logged in user.
        /// </summary>
        public ChatUser GetLoggedInUser()
        {
            return userManager.GetLoggedInUser();
        }

        #endregion

        /// <summary>
        /// Sets up the callback events for the communication object.
        /// </summary>
        private bool SetupCallbacks()
        {
            client.OnError += new bedrock.ExceptionHandler(OnGetError);
            client.OnAuthenticate += new bedrock.ObjectHandler(OnGetAuthenticate);
            client.OnConnect += new StanzaStreamHandler(OnGetConnect);
            client.OnDisconnect += new bedrock.ObjectHandler(OnGetDisconnect);
            client.OnAuthError += new ProtocolHandler(OnGetAuthError);

            client.OnRegisterInfo += new RegisterInfoHandler(OnRegisterInfo);
            client.OnRegistered += new IQHandler(OnRegistered);
            client.OnLoginRequired += new bedrock.ObjectHandler(OnLoginRequired);

            // This check is done once, at setup time; changing DebugMode later does not add or
            // remove the stream text handlers.
            if (debugMode)
            {
                client.OnReadText += new bedrock.TextHandler(OnGetReadText);
                client.OnWriteText += new bedrock.TextHandler(OnGetWriteText);
            }

            client.OnPresence += new PresenceHandler(OnGetPresence);
             client.OnMessage += new MessageHandler(OnGetMessage);

            rosterMgr.OnRosterItem += new RosterItemHandler(OnGetRosterItem);
            rosterMgr.OnRosterBegin += new bedrock.ObjectHandler(OnGetRosterBegin);
            rosterMgr.OnRosterEnd += new bedrock.ObjectHandler(OnGetRosterEnd);


            rosterMgr.OnSubscription += new SubscriptionHandler(OnSubscribe);
            rosterMgr.OnUnsubscription +=new UnsubscriptionHandler(OnUnsubscribe);

            // AllowIfSubscribed lets the roster manager accept requests from contacts we already
            // subscribe to without asking; any other request reaches OnSubscribe.
            rosterMgr.AutoAllow = AutoSubscriptionHanding.AllowIfSubscribed;

            return true;
        }

        private void OnSubscribe(RosterManager manager, Item ri, Presence pres)
        {
            BrinonoLog(String.Format("OnSubscribe({0}): {1}", pres.From, pres.ToString()));
                
            //a message was set, so this is an invite
            if (InviteReceivedHandler != null)
            {
                // Invitations are tracked by bare jid, so a request from any resource of the same
                // account maps to the same user.
                ChatUser tempUser = userManager.GetUser(new Jid(pres.From.Bare), true);

                // The presence stanza is kept so ProxyConfirmSubscription can later reply to this
                // exact request. A repeated request from the same user replaces the earlier entry.
                invites[tempUser] = pres;

                tempUser.InviteReceived();
                InviteReceivedHandler(tempUser, "");
            }
        }

        private void OnUnsubscribe(RosterManager manager, Presence pres, ref bool remove)
        {
            if (RemoveFromRosterHandler != null)
            {
                // An unsubscribe from an unknown user is ignored; no user object is created for
                // it.
                ChatUser tempUser = userManager.GetUser(new Jid(pres.From.Bare), false);

                if (tempUser != null)
                {
                    tempUser.SetSubscription(Subscription.None);
                    RemoveFromRosterHandler(tempUser);
                }
            }
        }

        /// <summary>
        /// Callback for forcing the login.
        /// </summary>
        private void OnLoginRequired(object sender)
        {
            JID jid;

            // The account is registered on the configured Server with the configured Resource, not
            // on whatever host was used for the connection.
            jid = new JID(requestedUsername, this.Server, this.Resource);

                client.Register(jid);

       }

        /// <summary>
        /// Callback handler for when we register
        /// </summary>
        private bool OnRegisterInfo(Object sender, Register register)
        {
            // The stored password is copied into the registration form; it is cleared only after
            // registration succeeds.
            register.Password = (string)this.password.Clone();
            return true;
        }

        private void OnRegistered(object sender, jabber.protocol.client.IQ iq)
        {
            
            if (iq.Type == jabber.protocol.client.IQType.result)
            {
                // Registration alone does not sign in, because AutoLogin was off, so a successful
                // result triggers an explicit login.
                client.Login();
                password = "";
               
                RegError = "";
              
            }
            else
            {
                // On failure the stored password stays set. The error condition string becomes
                // RegError and is mapped to a result code; any condition not listed falls through
                // to RegFailedOther.
                RegError = iq.Error.Condition;

                LogInError = "";

                if (LoginResultHandler != null)
                {
                    // Some cases match free-text server messages rather than standard condition
                    // names, so they only hit when the condition string is exactly that text,
                    // including the trailing space in one of them.
                    switch (iq.Error.Condition)
                    {

                        case "conflict":
                            LoginResultHandler(LoginResult.RegFailedNameAlreadyTaken);
                            break;
                        case "The password is too weak":
                            LoginResultHandler(LoginResult.RegFailedPasswordWeak);
                            break;
                        case "jid-malformed":
                             LoginResultHandler(LoginResult.RegFailedNameNotLegal);
                             break;
                        case "The CAPTCHA verification has failed":
                            LoginResultHandler(LoginResult.RegFailedCAPTCHAFailed);
                            break;
                        case "Unable to generate a CAPTCHA":
                            LoginResultHandler(LoginResult.RegFailedCAPTCHAFailed);
                            break;
                        case "Too many CAPTCHA requests":
                            LoginResultHandler(LoginResult.RegFailedCAPTCHAFailed);
                            break;
                        case "Users are not allowed to register ":
                            LoginResultHandler(LoginResult.RegFailedUsersNotAllowedToReg);
                            break;
                        case "Users are not allowed to register accounts so quickly":
                            LoginResultHandler(LoginResult.RegFailedTooSoon);
                            break;
                        case "not-allowed":
                            LoginResultHandler(LoginResult.RegFailedNotAllowed);
                            break;                           
                        case "internal-server-error":
                            LoginResultHandler(LoginResult.RegFailedInternalSeverError);
                            break;
                        case "bad-request":  
                            LoginResultHandler(LoginResult.RegFailedBadRequest);
                            break;
                        case "feature-not-implemented":
                            LoginResultHandler(LoginResult.RegFailedFeatureNotImplemented);
                            break;
                        case "forbidden":
                            LoginResultHandler(LoginResult.RegFailedForbidden);
                            break;
                        case "gone":
                            LoginResultHandler(LoginResult.RegFailedGone);
                            break;
                        case "item-not-found":
                            LoginResultHandler(LoginResult.RegFailedItemNotFound);
                            break;
                        case "not-acceptable":
                            LoginResultHandler(LoginResult.RegFailedNotAcceptable);
                            break;
                        case "not-authorized":
                            LoginResultHandler(LoginResult.RegFailedNotAuthorized);
                            break;
                        case "payment-required":
                            LoginResultHandler(LoginResult.RegFailedPaymentRequired);
                            break;
                        case "recipient-unavailable":
                            LoginResultHandler(LoginResult.RegFailedRecipientUnavailable);
                            break;
                        case "redirect":
                            LoginResultHandler(LoginResult.RegFailedRedirect);
                            break;
                        case "registration-required":
                            LoginResultHandler(LoginResult.RegFailedRegistrationRequired);
                            break;
                        case "remote-server-not-found":
                            LoginResultHandler(LoginResult.RegFailedRemoteServerNotFound);
                            break;
                        case "remote-server-timeout":
                            LoginResultHandler(LoginResult.RegFailedRemoteServerTimeOut);
                            break;
                        case "resource-constraint":
                            LoginResultHandler(LoginResult.RegFailedResourceConstraint);
                            break;
                        case "service-unavailable":
                            LoginResultHandler(LoginResult.RegFailedServiceUnavaliable);
                            break;
                        case "subscription-required":
                            LoginResultHandler(LoginResult.RegFailedSubscriptionRequired);
                            break;
                        case "unexpected-request":
                            LoginResultHandler(LoginResult.RegFailedUnexpectedRequest);
                            break;
                        default:
                            LoginResultHandler(LoginResult.RegFailedOther);
                            break;

                    }
                }
            }
        }
        

        /// <summary>
        /// Callback handler for when we have connected to the server.  Simply
        /// informs the subscribed parties that we have connected.
        /// </summary>
       private void OnGetConnect(object sender, StanzaStream stream)
       {
            BrinonoLog("Connected");

            JabberClient jc = (JabberClient)sender;

            if (ConnectionUpdateHandler != null)
            {
                ConnectionUpdateHandler(true);
            }
        }

        private void OnGetDisconnect(object sender)
        {
            BrinonoLog("Disconnected");

            JabberClient jc = (JabberClient)sender;

            if (ConnectionUpdateHandler != null)
            {
                ConnectionUpdateHandler(false);
            }
            // All subscription state is reset on disconnect, because the roster is fetched again
            // after the next login.
            userManager.ResetSubscriptions();
        }

        /// <summary>
        /// Handles a general chat error of some kind.
        /// </summary>
        private void OnGetError(object sender, Exception ex)
        {
            BrinonoLog("Error: " + ex.ToString());

            if (ErrorHandler != null)
            {
                ErrorHandler(ex.ToString());
            }
        }

        /// <summary>
        /// Handles an authentication error.
        /// </summary>
        private void OnGetAuthError(object sender, XmlElement rp)
        {
            JabberClient jc = (JabberClient)sender;

            // Subscription state is reset first so nothing from an earlier session survives a
            // failed login.
            userManager.ResetSubscriptions();
            
            // The name of the first child of the failure element is taken as the error condition;
            // for example, a not-authorized child gives "not-authorized" and
            // LoginFailedNameAndPassMismatch.
            LogInError = rp.FirstChild.Name;

            RegError = "";


            if (LoginResultHandler != null)
            {
                switch (rp.FirstChild.Name)
                {
                    case "not-authorized":
                        LoginResultHandler(LoginResult.LoginFailedNameAndPassMismatch);
                        break;
                    case "jid-malformed":
                        LoginResultHandler(LoginResult.LoginFailedNameNotLegal);
                        break;
                    case "No resource provided":
                        LoginResultHandler(LoginResult.LoginFailedNoResourceProvided);
                        break;
                    case "forbidden":
                        LoginResultHandler(LoginResult.LoginFailedForbidden);
                        break;
                    case "bad-request":
                        LoginResultHandler(LoginResult.LoginFailedBadRequest);
                        break;
                    case "not-allowed":
                        LoginResultHandler(LoginResult.LoginFailedNotAllowed);
                        break;
                    case "service-unavailable":
                        LoginResultHandler(LoginResult.LoginFailedServiceUnavailable);
                        break;
                    default:
                        LoginResultHandler(LoginResult.Failed);
                        break;

                }
            }
            // The connection is closed after the result is reported, so handlers still see the
            // client open while they run.
            jc.Close();
        }
        
        /// <summary>
        /// The callback issued when the login process has succeeded.
        /// </summary>
        private void OnGetAuthenticate(object sender)
        {
            JabberClient jc = (JabberClient)sender;
        
            ChatUser loggedInUser = null;

            if (jc.IsAuthenticated)
            {
                LogInError = "";
                RegError = "";

                loggedInUserName = jc.User;

                // The logged-in user is registered with its full jid, including the resource, so
                // presence and roster handlers can tell it apart from buddies.
                loggedInUser = userManager.SetLoggedInJid(new Jid(jc.User, jc.Server, jc.Resource));
            }

            if ((LoginResultHandler != null) && (jc.IsAuthenticated))
            {
                LoginResultHandler(LoginResult.Success);
            }

            // Now retrieve the user's display name
            if (jc.IsAuthenticated && LoginNameQueryHandler != null)
            {
                LoginNameQueryHandler(loggedInUser);
            }
        }

        private void OnGetPresence(object sender, Presence pres)
        {
            BrinonoLog(String.Format("OnReceivePresence({0}): {1}", pres.From, pres.ToString()));

            Jid temp = new Jid(pres.From.Bare);
            ChatUser cu = userManager.GetUser(temp, false);
    
            // Presence from unknown jids or from the logged-in user is ignored; only known buddies
            // are updated.
            if ((cu != null) && (!userManager.IsLoggedIn(cu)))
            {
                if (pres.Type == PresenceType.subscribed)
                {
                    BrinonoLog("PresenceType.subscribed -- " + temp.GetName());

                    cu.SubscriptionToConfirmed(true);
                }

                // Availability comes from the presence manager's aggregated view of the full jid
                // rather than from this one stanza's type.
                bool currOnline = prMgr.IsAvailable(pres.From);
                cu.SetOnline(currOnline);

                if (UpdateStatusHandler != null)
                {
                    UpdateStatusHandler(cu, pres.Status, currOnline);
                }

            }
        }

        private void OnGetMessage(object sender, jabber.protocol.client.Message msg)
        {
            BrinonoLog(String.Format("OnGetMessage({0}): {1}", msg.From.User, msg.Body));

            // Bodiless messages such as typing notices, and bodies starting with "NOTIFY: ", are
            // skipped and never reach InstantMessageHandler.
            if (msg.Body == null || msg.Body.StartsWith(NOTIFICATION_PREPEND)) return;

            // Unlike presence, the lookup keeps the sender's resource, so whether an existing user
            // is found depends on how userManager matches jids.
            Jid temp = new Jid(msg.From.User, msg.From.Server, msg.From.Resource);
            ChatUser cu = userManager.GetUser(temp, false);

            // An unknown sender is added to the user list only when someone listens for roster
            // additions; otherwise cu stays null and is passed as null to the message handler.
            if ((cu == null)&&(AddToRosterHandler != null))
            {
                cu = userManager.GetUser(temp, true);

                AddToRosterHandler(cu, cu.GetSubscription());
            }

            if (InstantMessageHandler != null)
            {
                InstantMessageHandler(cu, msg.Body, null, false, false);
            }
        }

        private void OnGetRosterItem(object sender, Item ri)
        {
            BrinonoLog(String.Format("OnGetRosterItem({0}) sub: {1} ask: {2}", ri.JID, ri.Subscription, ri.Ask));

            Jid temp = new Jid(ri.JID);
            ChatUser cu = userManager.GetUser(temp, true);

            // A roster item with subscription none does not overwrite the local state, so
            // invitation flags set earlier are kept.
            if (ri.Subscription != jabber.protocol.iq.Subscription.none)
                cu.SetSubscription(JabberSubToBrinonoSub(ri.Subscription));

            // A pending outgoing request (ask = subscribe) is recorded on top of whatever
            // subscription was applied above.
            if (ri.Ask == jabber.protocol.iq.Ask.subscribe)
            {
                cu.Subscribe();
            }

            // The logged-in user's own roster item is not reported to the host as a buddy.
            if ((AddToRosterHandler != null) && (cu != userManager.GetLoggedInUser()))
                AddToRosterHandler(cu, cu.GetSubscription());
        }
		
        private void OnGetRosterBegin(object sender)
        {
            BrinonoLog("OnGetRosterBegin");

            if (RosterBeginHandler != null)
            {
                RosterBeginHandler();
            }
        }

        private void OnGetRosterEnd(object sender)
        {
            BrinonoLog("OnGetRosterEnd");
            
            if (RosterEndHandler != null)
            {
                RosterEndHandler();
            }
        }

        private void OnGetWriteText(object sender, String txt)
           {
            // A single space is the keep-alive whitespace sent on the stream; it is filtered out
            // so debug listeners only see real stanzas.
            if (txt == " ") return;

                if (WriteStreamHandler != null)
                {
                    WriteStreamHandler(txt);
                }
        }

        private void OnGetReadText(object sender, String txt)
        {
            // Incoming single-space keep-alives are dropped for the same reason.
            if (txt== " ") return;

            if (ReadStreamHandler != null)
            {
                ReadStreamHandler(txt);
            }
        }
    }
}
