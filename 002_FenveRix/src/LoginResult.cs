using System.Net.Sockets;
using jabber;
using jabber.client;
using jabber.connection;
using jabber.protocol.iq;

namespace FenveRix
{
    /// <summary>
    /// Outcome of connecting, logging in or registering an account.
    /// </summary>
    public enum LoginResult
    {
        Success,
        Disconnect,
        /// <summary>
        /// Used when a failure fits none of the specific values below.
        /// </summary>
        Failed, // login failed for reason other than below
        /// <summary>
        /// Covers failure to open the socket to the server.
        /// </summary>
        InitializationError, // when making socket connection to server
        RegFailedNameAlreadyTaken,
        RegFailedNameNotLegal,
        RegFailedPasswordWeak,
        RegFailedCAPTCHAFailed,
        RegFailedOther,

        /// <summary>
        /// These registration failures each match one error condition the server can report.
        /// </summary>
        RegFailedInternalSeverError,
        RegFailedTooSoon,
        RegFailedNotAllowed,
        RegFailedUsersNotAllowedToReg,
        RegFailedBadRequest,
        RegFailedFeatureNotImplemented,
        RegFailedForbidden,
        RegFailedGone,
        RegFailedItemNotFound,
        RegFailedNotAcceptable,
        RegFailedNotAuthorized,
        RegFailedPaymentRequired,
        RegFailedRecipientUnavailable,
        RegFailedRedirect,
        RegFailedRegistrationRequired,
        RegFailedRemoteServerNotFound,
        RegFailedRemoteServerTimeOut,
        RegFailedResourceConstraint,
        RegFailedServiceUnavaliable,
        RegFailedSubscriptionRequired,
        RegFailedUnexpectedRequest,

        /// <summary>
        /// Login failures; the comments give the error code each one stands for.
        /// </summary>
        LoginFailedNameAndPassMismatch, // name and password not match
        LoginFailedNameNotLegal, // user name contains non English characters
        LoginFailedNoResourceProvided, // no resource provided at login
        LoginFailedForbidden, // Error 403 * Forbidden
        LoginFailedBadRequest,  // Error 400 * Bad Request
        LoginFailedNotAllowed, // Error 405 * Not Allowed
        LoginFailedServiceUnavailable, // Error 503 * Service Unavailable

    }
}
