using System;


namespace FenveRix
{
    /// <summary>
    /// A roster entry for one contact or chat room, holding its address, a process-wide numeric id,
    /// its subscription state, presence and current game status.
    /// </summary>
    public class ChatUser
    {
        private Jid jid;
        private int id;
        private Subscription subscription;
        private bool online;
        private bool chatroom;
        private GameStatus gameStatus;
        private long fbUid;
        private int clanId; //clan ID
        /// <summary>
        /// Shared by every instance and never reset, so ids only grow for the life of the process.
        /// </summary>
        private static int idNumbers;

        #region public
        /// <summary>
        /// Leaves jid null and id 0; GetName and IsChatRoom-based checks rely on the other
        /// constructor having run.
        /// </summary>
        public ChatUser()
        {
        }

        public ChatUser(Jid jid, Subscription subscription)
        {
            this.jid = jid;
            this.subscription = subscription;
            // Ids start at 1, so 0 never belongs to a user built with this constructor.
            id = GenerateId();

            // if jid name is conference. then it is a chat room
            if (jid.GetDomain().StartsWith("conference."))
                chatroom = true;

            // initialize empty game status
            gameStatus = new GameStatus();
        }


        public bool IsChatRoom()
        {
            return chatroom;
        }

        public Jid GetJid()
        {
            return jid;
        }

        public string GetName()
        {
            return jid.GetName();
        }

        public int GetId()
        {
            return id;
        }

        public void SetOnline(bool online)
        {
            this.online = online;
        }

        public bool IsOnline()
        {
            return online;
        }

        public void SetGameStatus(GameStatus status)
        {
            gameStatus = status;
        }

        public GameStatus GetGameStatus()
        {
            return gameStatus;
        }

        public void SetSubscription(Subscription subscription)
        {
            this.subscription = subscription;
        }

        public Subscription GetSubscription()
        {
            return subscription;
        }

        // FB UID, if 0, not a FB friend
        public void SetFbUid(long uid)
        {
            fbUid = uid;
        }

        // FB UID, if 0, not a FB friend
        public long GetFbUid()
        {
            return fbUid;
        }


        public void SetClanId(int id)
        {
            clanId = id;
        }

        public int GetClanId()
        {
            return clanId;
        }


        // Following methods are made according to RFC 3921 Roster management section
        public void Subscribe()
        {
            // Sends our outgoing request: From becomes FromPendingOut, None becomes NonePendingOut
            // and NonePendingIn becomes NonePendingInOut; states already pending out or subscribed
            // are left unchanged.
            switch (GetSubscription())
            {
                case Subscription.From:
                    SetSubscription(Subscription.FromPendingOut);
                    break;
                case Subscription.None:
                    SetSubscription(Subscription.NonePendingOut);
                    break;
                case Subscription.NonePendingIn:
                    // The incoming request stays open beside our own.
                    SetSubscription(Subscription.NonePendingInOut);
                    break;
            }
        }

        // when subscription approved or denied by the remote side
        public void SubscriptionToConfirmed(bool accepted)
        {
            // Resolves only states with a pending outgoing request; accepted adds To to the
            // relation, denied drops the pending flag. Other states ignore the reply.
            switch (GetSubscription())
            {
                case Subscription.FromPendingOut:
                    SetSubscription(accepted ? Subscription.Both : Subscription.From);
                    break;
                case Subscription.NonePendingOut:
                    SetSubscription(accepted ? Subscription.To : Subscription.None);
                    break;
                case Subscription.NonePendingInOut:
                    SetSubscription(accepted ? Subscription.ToPendingIn : Subscription.NonePendingIn);
                    break;
            }
        }

        // if subscription approved or denied by this side
        public void SubscriptionFromConfirmed(bool accepted)
        {
            // Resolves only states with a pending incoming request; any other state ignores the
            // answer.
            switch (GetSubscription())
            {
                case Subscription.ToPendingIn:
                    SetSubscription(accepted ? Subscription.Both : Subscription.To);
                    break;
                case Subscription.NonePendingIn:
                    SetSubscription(accepted ? Subscription.From : Subscription.None);
                    break;
                case Subscription.NonePendingInOut:
                    SetSubscription(accepted ? Subscription.FromPendingOut : Subscription.NonePendingOut);
                    break;
            }
        }

        // subsctiption request received
        public void InviteReceived()
        {
            // Only None, NonePendingOut and To record the request; other contacts keep their
            // state.
            switch (GetSubscription())
            {
                case Subscription.None:
                    SetSubscription(Subscription.NonePendingIn);
                    break;
                case Subscription.To:
                    SetSubscription(Subscription.ToPendingIn);
                    break;
                case Subscription.NonePendingOut:
                    SetSubscription(Subscription.NonePendingInOut);
                    break;
            }
        }

        public bool ShouldDisplay()
        {
            // Chat rooms are never listed, and neither are contacts with no relation or pending
            // request.
            return (!this.IsChatRoom() && this.subscription != Subscription.None);
        }


        #endregion
        #region private
        // generating automatic id numbers for chat users
        private static int GenerateId()
        {
            // Not thread-safe: concurrent constructions could receive the same id.
            return ++idNumbers;
        }
        #endregion
        #region statics
        // last user id. used when creating new users
        public static int GetLastUserCreatedId()
        {
            // Equals the id given to the newest user, or 0 before any has been built.
            return idNumbers;
        }
        #endregion

    }
}
