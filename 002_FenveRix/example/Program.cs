// Console example of the chat library: registers or logs on at the XMPP server on this machine, prints every event and reads commands.
using System;
using System.Collections.Generic;
using System.Threading;
using FenveRix;

// Arguments: [--debug] [--remember] [--key KEY] [register|logon USER PASSWORD]; without a name it logs on from the saved file.
List<string> argv = new List<string>(args);
// argv.Remove reports whether the flag was there and takes it out, so once all flags are gone only
// the positional words remain for the count check below.
bool remember = argv.Remove("--remember");
BrinonoCommunity chat = new BrinonoCommunity();
chat.Server = "localhost";
chat.DebugMode = argv.Remove("--debug");
string key = "example key";
// A value must follow --key; both words are removed, for the same reason as the flags.
int keyAt = argv.IndexOf("--key");
if (keyAt >= 0)
{
    key = argv[keyAt + 1];
    argv.RemoveRange(keyAt, 2);
}
AutoLogin saved = new AutoLogin(key);
// The login handler reads these variables when the result arrives, after the branches below have
// assigned them.
string user = null, password = null;
// Set when the connection reports false, so the shutdown at the end can wait for the log-off to
// finish.
ManualResetEvent disconnected = new ManualResetEvent(false);

chat.LoginResultHandler += r =>
{
    Console.WriteLine("LoginResult " + r);
    if (r == LoginResult.Success && remember)
        Console.WriteLine("SaveLogin " + saved.SaveLogin(user, password, true) + " " + saved.GetFilePath());
};
chat.ConnectionUpdateHandler += c => { Console.WriteLine("ConnectionUpdate " + c); if (!c) disconnected.Set(); };
chat.LoginNameQueryHandler += u => Console.WriteLine("LoginNameQuery " + Name(u));
chat.RosterBeginHandler += () => Console.WriteLine("RosterBegin");
chat.RosterEndHandler += () => Console.WriteLine("RosterEnd");
chat.AddToRosterHandler += (u, s) => Console.WriteLine("AddToRoster " + Name(u) + " " + s);
chat.RemoveFromRosterHandler += u => Console.WriteLine("RemoveFromRoster " + Name(u));
chat.InviteReceivedHandler += (u, m) => Console.WriteLine("InviteReceived " + Name(u));
chat.UpdateStatusHandler += (u, m, online) => Console.WriteLine("UpdateStatus " + Name(u) + (online ? " online " : " offline ") + m);
chat.InstantMessageHandler += (u, m, inviter, invite, group) => Console.WriteLine("InstantMessage " + Name(u) + ": " + m);
// Only the first line of a multi-line error is printed.
chat.ErrorHandler += e => Console.WriteLine("Error " + e.Split('\n')[0]);
chat.ReadStreamHandler += t => Console.WriteLine("<< " + t);
chat.WriteStreamHandler += t => Console.WriteLine(">> " + t);
chat.InitializeBrinonoChat(false);

// Counted after the flags are gone, so --debug logon user1 pw leaves three words. Any first word
// other than register logs on, and any other count falls back to the saved login.
if (argv.Count == 3)
{
    user = argv[1];
    password = argv[2];
    if (argv[0] == "register")
        chat.ProxyRegister(user, password, "", 0);
    else
        chat.ProxyLogOn(user, password);
}
else
{
    AutoLoginInfo info = saved.GetLogin();
    if (info == null)
        Console.WriteLine("No saved login in " + saved.GetFilePath());
    else if (!info.loginAutomatically)
        Console.WriteLine("Saved login for " + info.userName + " is not automatic");
    else
    {
        user = info.userName;
        password = info.password;
        chat.ProxyLogOn(user, password);
    }
}

// Commands: add USER, accept USER, deny USER, remove USER, msg USER TEXT, list, forget (auto login off), delete (saved file), quit.
string line;
while ((line = Console.ReadLine()) != null && line != "quit")
{
    // Splitting into at most three parts keeps the spaces in a message: msg user1 hi there gives
    // msg, user1 and hi there.
    string[] w = line.Split(' ', 3);
    try
    {
        // An unknown command is ignored. A command missing its user or text makes w[1] or w[2]
        // throw, and the catch turns that into the usage line.
        switch (w[0])
        {
            case "add": chat.ProxyAddUserToRoster(Address(w[1]), ""); break;
            case "accept": chat.ProxyConfirmSubscription(new Jid(Address(w[1])), true, false); break;
            case "deny": chat.ProxyConfirmSubscription(new Jid(Address(w[1])), false, false); break;
            case "remove": chat.ProxyRemoveUserFromRoster(new Jid(Address(w[1]))); break;
            case "msg": chat.ProxySendInstantMessage(w[2], new Jid(Address(w[1])), false); break;
            case "forget": saved.RemoveAutoLogin(); break;
            case "delete": saved.DeleteAutoLoginData(); break;
            case "list":
                foreach (ChatUser u in chat.GetCurrentUserList())
                    Console.WriteLine(u.GetId() + " " + Name(u) + " " + u.GetSubscription() + (u.IsOnline() ? " online" : "") + (chat.ProxyIsUserLoggedIn(u) ? " (logged in)" : ""));
                break;
        }
    }
    catch (IndexOutOfRangeException)
    {
        Console.WriteLine("usage: add|accept|deny|remove USER, msg USER TEXT, list, forget, delete, quit");
    }
}
chat.ProxyLogOff();
// WaitOne returns false after two seconds without the disconnect event, and shutdown goes ahead
// either way.
disconnected.WaitOne(2000);
chat.ShutdownBrinonoChat();

static string Address(string name)
{
    // A bare name gets the local server's domain, so user1 becomes user1@localhost. A name that
    // holds @ is kept as it is.
    return name.Contains('@') ? name : name + "@localhost";
}

static string Name(ChatUser u)
{
    // Null gives a placeholder; otherwise the result is the bare jid without its resource.
    return u == null ? "(unknown)" : u.GetJid().GetJidNoResource();
}
