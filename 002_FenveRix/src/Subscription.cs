namespace FenveRix
{
    #region Subscription
    ///<summary>An enum of each status for each user of incoming chats</summary>
    public enum Subscription
    {
        None,               // no relation
        NonePendingOut,     // epending_out, no relation but waiting reply from that user
        NonePendingIn,      // pending_in, no relation but received invite from that user
        NonePendingInOut,   // pending_in_out, no relation but received invite from and waiting reply from that user
        /// <summary>
        /// To through Both mirror the roster values, with pending flags for open requests.
        /// </summary>
        To,
        ToPendingIn,
        From,
        FromPendingOut,
        Both,
        /// <summary>
        /// No transition in ChatUser sets or reads Remove.
        /// </summary>
        Remove
    }
    #endregion
}
