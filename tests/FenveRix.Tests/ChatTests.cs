// The chat library's jobs, run through BrinonoCommunity, AutoLogin and Jid against the prosody the tests start.
using System;
using System.IO;
using System.Threading;
using FenveRix;
using Xunit;

[Collection("prosody")]
public class ChatTests
{
    // user names are unique per run, so reruns against the same server don't collide
    private static readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>
    /// Appends the per-run suffix, which is the first 8 hex digits of a Guid in "N" format; for
    /// example, Name("c1a") with run "1a2b3c4d" gives "c1a1a2b3c4d".
    /// </summary>
    private static string Name(string name)
    {
        return name + run;
    }

    /// <summary>
    /// Builds a bare localhost Jid; callers pass names that already carry the run suffix, except
    /// the offline ChatUser checks in Subscriptions.
    /// </summary>
    private static Jid At(string name)
    {
        return new Jid(name + "@localhost");
    }

    /// <summary>
    /// Every later LogOn in these tests relies on the password "pw" set here; waiting for
    /// "LoginResult Success" means the returned chat is logged on.
    /// </summary>
    private static Chat Register(string user)
    {
        Chat chat = new Chat();
        chat.B.ProxyRegister(user, "pw", "", 0);
        chat.Wait("LoginResult Success");
        return chat;
    }

    /// <summary>
    /// Unlike Register, this does not wait, because each caller expects a different outcome:
    /// success, a refusal or a connection error.
    /// </summary>
    private static Chat LogOn(string user, string password)
    {
        Chat chat = new Chat();
        chat.B.ProxyLogOn(user, password);
        return chat;
    }

    /// <summary>
    /// Bob must see the Invite before he confirms, and both sides must report Both before bob logs
    /// off; alice's registration session is returned still logged on.
    /// </summary>
    private static Chat Befriended(string alice, string bob)
    {
        Chat a = Register(alice), b = Register(bob);
        a.B.ProxyAddUserToRoster(bob + "@localhost", "");
        b.Wait("Invite " + alice);
        b.B.ProxyConfirmSubscription(At(alice), true, false);
        a.Wait("AddToRoster " + bob + " Both");
        b.Wait("AddToRoster " + alice + " Both");
        b.B.ProxyLogOff();
        return a;
    }

    /// <summary>
    /// The "prosody" collection is an xUnit collection, so these tests run one at a time rather
    /// than in parallel with the other tests in that collection.
    /// </summary>
    [Fact]
    public void LogOnSucceedsOrRefusesAWrongPassword()
    {
        string alice = Name("c1a");
        Register(alice).B.ProxyLogOff();

        // This is a fresh session for the account, since the registering session was logged off
        // above.
        Chat chat = LogOn(alice, "pw");
        chat.Wait("LoginResult Success");
        Assert.True(chat.B.ProxyIsLoggedOn());
        Assert.Equal(alice, chat.B.GetLoggedInUser().GetName());

        // A wrong password is expected to yield "not-authorized" and then a dropped connection.
        Chat wrong = LogOn(alice, "wrong");
        wrong.Wait("LoginResult LoginFailedNameAndPassMismatch");
        Assert.Equal("not-authorized", wrong.B.LogInError);
        wrong.Wait("Connection False");
    }

    [Fact]
    public void RegisterLogsOnOrRefusesATakenName()
    {
        string bob = Name("c2b");
        Chat chat = Register(bob);
        Assert.True(chat.B.ProxyIsLoggedOn());
        Assert.Equal(bob, chat.B.ProxyGetBrinonoUserName());

        // Registering an existing name, even with another password, is refused with "conflict".
        Chat taken = new Chat();
        taken.B.ProxyRegister(bob, "other", "", 0);
        taken.Wait("LoginResult RegFailedNameAlreadyTaken");
        Assert.Equal("conflict", taken.B.RegError);
    }

    [Fact]
    public void RosterAndLookups()
    {
        string alice = Name("c3a"), bob = Name("c3b");
        // The roster add is kept by the server, so the separate logon below receives bob between
        // RosterBegin and RosterEnd as NonePendingOut.
        Register(alice).B.ProxyAddUserToRoster(bob + "@localhost", "");

        Chat chat = LogOn(alice, "pw");
        chat.Wait("RosterBegin");
        chat.Wait("AddToRoster " + bob + " NonePendingOut");
        chat.Wait("RosterEnd");
        // The bare Jid, the user's id and a full Jid with a resource all resolve to one instance,
        // and CreateUser on a known Jid returns that same instance.
        ChatUser b = chat.B.GetUser(bob + "@localhost");
        Assert.Same(b, chat.B.GetUser(b.GetId()));
        Assert.Same(b, chat.B.GetUser(bob + "@localhost/pc"));
        Assert.Same(b, chat.B.CreateUser(bob + "@localhost"));
        Assert.False(chat.B.ProxyIsUserLoggedIn(b));
        Assert.True(chat.B.ProxyIsUserLoggedIn(chat.B.GetLoggedInUser()));
        // The two users are alice herself and bob.
        Assert.Equal(2, chat.B.GetCurrentUserList().Count);
    }

    [Fact]
    public void Presence()
    {
        string alice = Name("c4a"), bob = Name("c4b");
        // Befriended leaves alice's registration session open, so the logon below is a second
        // session for her.
        Befriended(alice, bob);

        Chat a = LogOn(alice, "pw");
        a.Wait("AddToRoster " + bob + " Both");
        Chat b = LogOn(bob, "pw");
        // Bob logging on must reach alice as an online status, and logging off as an offline one.
        a.Wait("Status " + bob + " True");
        Assert.True(a.B.GetUser(bob + "@localhost").IsOnline());
        b.B.ProxyLogOff();
        a.Wait("Status " + bob + " False");
        Assert.False(a.B.GetUser(bob + "@localhost").IsOnline());
    }

    [Fact]
    public void Messages()
    {
        string alice = Name("c5a"), bob = Name("c5b");
        Chat a = Register(alice), b = Register(bob);
        a.B.ProxySendInstantMessage("hello bob", At(bob), false);
        b.Wait("Message " + alice + " hello bob");
        // The reply goes to the Jid of the user that bob's chat created on receiving alice's
        // message.
        b.B.ProxySendInstantMessage("hi alice", b.B.GetUser(alice + "@localhost").GetJid(), false);
        a.Wait("Message " + bob + " hi alice");
    }

    [Fact]
    public void Subscriptions()
    {
        string alice = Name("c6a"), bob = Name("c6b");
        Chat a = Register(alice), b = Register(bob);
        a.B.ProxyAddUserToRoster(bob + "@localhost", "");
        // The state changes to NonePendingOut as soon as the add is made, before any server reply.
        Assert.Equal(Subscription.NonePendingOut, a.B.GetUser(bob + "@localhost").GetSubscription());
        b.Wait("Invite " + alice);
        Assert.Equal(Subscription.NonePendingIn, b.B.GetUser(alice + "@localhost").GetSubscription());

        b.B.ProxyConfirmSubscription(At(alice), true, false);
        a.Wait("AddToRoster " + bob + " Both");
        b.Wait("AddToRoster " + alice + " Both");

        // Removal is seen by alice as bob in state Remove, and by bob as a RemoveFromRoster that
        // leaves alice at None.
        a.B.ProxyRemoveUserFromRoster(At(bob));
        a.Wait("AddToRoster " + bob + " Remove");
        b.Wait("RemoveFromRoster " + alice);
        Assert.Equal(Subscription.None, b.B.GetUser(alice + "@localhost").GetSubscription());

        // an open incoming request survives our own, is approved as From, and can come on top of To
        ChatUser c = new ChatUser(At("c6c"), Subscription.NonePendingIn);
        // These ChatUser transitions are checked locally, with no server involved.
        c.Subscribe();
        Assert.Equal(Subscription.NonePendingInOut, c.GetSubscription());
        c = new ChatUser(At("c6c"), Subscription.NonePendingIn);
        c.SubscriptionFromConfirmed(true);
        Assert.Equal(Subscription.From, c.GetSubscription());
        c = new ChatUser(At("c6c"), Subscription.To);
        c.InviteReceived();
        Assert.Equal(Subscription.ToPendingIn, c.GetSubscription());
    }

    [Fact]
    public void ConnectionEvents()
    {
        string alice = Name("c7a");
        Chat chat = Register(alice);
        chat.B.ProxyAddUserToRoster(Name("c7b") + "@localhost", "");
        chat.Wait("AddToRoster " + Name("c7b") + " NonePendingOut");
        chat.B.ProxyLogOff();
        chat.Wait("Connection False");
        Assert.False(chat.B.ProxyIsLoggedOn());
        // the roster is fetched again after the next login, so nothing pending survives (reset right after the event)
        ChatUser bob = chat.B.GetUser(Name("c7b") + "@localhost");
        // The reset happens just after the Connection event, so SpinUntil polls for up to 2000 ms
        // instead of asserting at once.
        Assert.True(SpinWait.SpinUntil(() => bob.GetSubscription() == Subscription.None, 2000));

        Chat shut = LogOn(alice, "pw");
        shut.Wait("Connection True");
        shut.Wait("LoginResult Success");
        // Shutting down is expected to end the connection just as logging off does.
        shut.B.ShutdownBrinonoChat();
        shut.Wait("Connection False");

        // The host is under the reserved .invalid domain, so it never resolves; an event starting
        // "Error " must come before the connection is reported closed.
        Chat nowhere = new Chat(false, "nowhere.invalid");
        nowhere.B.ProxyLogOn(alice, "pw");
        nowhere.Wait("Error ");
        nowhere.Wait("Connection False");
    }

    [Fact]
    public void DebugStreamText()
    {
        Chat chat = new Chat(true);
        // This name is never registered, so the logon fails, but only after the raw stream has
        // been reported as Write and Read events.
        chat.B.ProxyLogOn(Name("c8a"), "pw");
        chat.Wait("Write <auth");
        chat.Wait("Read <");
        chat.Wait("LoginResult LoginFailedNameAndPassMismatch");

        // the stream text handlers are only wired when DebugMode is on at initialization
        Chat late = new Chat();
        late.B.DebugMode = true;
        late.B.ProxyLogOn(Name("c8a"), "pw");
        // This waits for any login result, so that the absence of stream text is checked only
        // after the exchange is over.
        late.Wait("LoginResult");
        Assert.False(late.Any("Read ") || late.Any("Write "));
    }

    [Fact]
    public void AutoLoginFile()
    {
        AutoLogin saved = new AutoLogin("key one");
        saved.SetFilePath(Path.GetTempFileName(), false);
        Assert.True(saved.SaveLogin("alice", "pw", true));
        AutoLoginInfo info = saved.GetLogin();
        Assert.True(info.loginAutomatically);
        Assert.Equal("alice pw", info.userName + " " + info.password);

        // RemoveAutoLogin only clears the automatic flag; the stored name and password stay
        // readable.
        saved.RemoveAutoLogin();
        info = saved.GetLogin();
        Assert.False(info.loginAutomatically);
        Assert.Equal("alice pw", info.userName + " " + info.password);

        // Once the file is deleted, GetLogin returns null rather than an empty record.
        saved.DeleteAutoLoginData();
        Assert.False(File.Exists(saved.GetFilePath()));
        Assert.Null(saved.GetLogin());

        // a space in the name or password stays in its field
        Assert.True(saved.SaveLogin("al ice", "my pw", true));
        info = saved.GetLogin();
        Assert.Equal("al ice|my pw", info.userName + "|" + info.password);
    }

    [Fact]
    public void JidForms()
    {
        Jid jid = new Jid("bob@localhost/pc");
        Assert.Equal("bob|localhost|pc", jid.GetName() + "|" + jid.GetDomain() + "|" + jid.GetResource());
        Assert.Equal("bob@localhost", jid.GetJidNoResource());
        // isEqual ignores the resource, so "pc" and "phone" compare equal but another domain does
        // not.
        Assert.True(jid.isEqual(new Jid("bob", "localhost", "phone")));
        Assert.False(jid.isEqual(new Jid("bob@elsewhere")));
        // A name without "@" takes a default domain.
        Assert.Equal("play.kumagames.example", new Jid("bob").GetDomain());
        // A Jid without a resource has a null resource, and its full form has no trailing slash.
        Assert.Null(new Jid("bob@localhost").GetResource());
        Assert.Equal("bob@localhost/pc", jid.GetFullJid());
        Assert.Equal("bob@localhost", new Jid("bob@localhost").GetFullJid());
        Assert.True(jid.IsValid());
        Assert.False(new Jid("").IsValid());
    }

    [Fact]
    public void AutoLoginRefusesAnotherKeyOrVolume()
    {
        string file = Path.GetTempFileName();
        // Both instances share one file but use different keys.
        AutoLogin saved = new AutoLogin("key one"), other = new AutoLogin("key two");
        saved.SetFilePath(file, false);
        other.SetFilePath(file, false);
        saved.SaveLogin("alice", "pw", true);
        // A record that cannot be read with this key is refused, and the file is deleted.
        Assert.Null(other.GetLogin());
        Assert.False(File.Exists(file));

        // This hand-written record is encrypted with the right key but is still refused, and the
        // file is deleted again.
        File.WriteAllText(file, EncDec.Encrypt("auto yes alice pw 1x 0", "key one"));
        Assert.Null(saved.GetLogin());
        Assert.False(File.Exists(file));

        File.WriteAllText(file, EncDec.Encrypt("auto yes alice pw 1x 0", "key one"));
        // RemoveAutoLogin on such a record also deletes the file instead of rewriting it.
        saved.RemoveAutoLogin();
        Assert.False(File.Exists(file));
    }

    [Fact]
    public void DeniedRequestLeavesNoPendingAsk()
    {
        string alice = Name("dna"), bob = Name("dnb");
        Chat a = Register(alice), b = Register(bob);
        a.B.ProxyAddUserToRoster(bob + "@localhost", "");
        b.Wait("Invite " + alice);
        // Denying the request is expected to reach alice as bob being offline.
        b.B.ProxyConfirmSubscription(At(alice), false, false);
        a.Wait("Status " + bob + " False");

        // After the denial, a fresh logon must list bob as None, with no pending outgoing request.
        LogOn(alice, "pw").Wait("AddToRoster " + bob + " None");
    }

    [Fact]
    public void MessagesFromStrangersAndNotifications()
    {
        string alice = Name("ma"), bob = Name("mb");
        Chat a = Register(alice), b = Register(bob);
        // The "NOTIFY: " message is sent first, so if it were ever shown it would arrive before
        // "shown".
        a.B.ProxySendInstantMessage("NOTIFY: hidden", At(bob), false);
        a.B.ProxySendInstantMessage("shown", At(bob), false);
        // an unknown sender becomes a user with no subscription before the message is handed on
        b.Wait("AddToRoster " + alice + " None");
        b.Wait("Message " + alice + " shown");
        // No Message event is raised for the NOTIFY text.
        Assert.False(b.Any("Message " + alice + " NOTIFY"));
    }
}
