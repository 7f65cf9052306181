using System;
using System.Collections.Generic;


namespace FenveRix
{
    /// <summary>
    /// Keeps every known chat user, matched by name and domain, and which of them is logged in.
    /// </summary>
    public class UserManager
    {
        private List<ChatUser> users = new List<ChatUser>();
        private ChatUser loggedInUser;

        public List<ChatUser> Users
        {
            get { return users; }
        }

        /// <summary>
        /// Finds the user by name and domain, whatever the resource; creates it with no
        /// subscription when asked to and not found.
        /// </summary>
        public ChatUser GetUser(Jid jid, bool create)
        {
            foreach (ChatUser user in users)
            {
                if (user.GetJid().isEqual(jid))
                    return user;
            }

            if (!create)
                return null;

            ChatUser newUser = new ChatUser(jid, Subscription.None);
            users.Add(newUser);
            return newUser;
        }

        public ChatUser GetUser(int id)
        {
            foreach (ChatUser user in users)
            {
                if (user.GetId() == id)
                    return user;
            }
            return null;
        }

        public bool IsLoggedIn(ChatUser user)
        {
            return (user != null && user == loggedInUser);
        }

        /// <summary>
        /// Marks the user with this jid, created if unknown, as the logged-in one.
        /// </summary>
        public ChatUser SetLoggedInJid(Jid jid)
        {
            loggedInUser = GetUser(jid, true);
            return loggedInUser;
        }

        public ChatUser GetLoggedInUser()
        {
            return loggedInUser;
        }

        // every known user goes back to no relation; the roster is fetched again after the next login
        public void ResetSubscriptions()
        {
            foreach (ChatUser user in users)
                user.SetSubscription(Subscription.None);
        }
    }
}
