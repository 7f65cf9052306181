using UnityEngine;
using System.Collections;

/// <summary> 
/// Google Analytics Helper
/// Sends page views and events to Google Analytics by requesting the __utm.gif tracking image.
/// - @utmwv : The version number of this tracking script.
/// - @utmn : Unique ID generated for each GIF request to ensure that the GIF request is not cached.
/// - @utmhn : The host name of the site.
/// - @utmt : The type of hit.
/// - @utmcs : Document encoding.
/// - @utmul : Browser language.
/// - @utmje : Browser Java enabled.
/// - @utmac : The web property ID of the Google Analytics account.
/// - @utmhid : A unique identifier to link the GIF request with the page request.
/// - @utme : Event tracking parameter for categorizing user interactions.
/// - @utmdt : Page title.
/// - @utmsc : Color depth.
/// - @utmfl : Flash version.
/// - @utmsr : Screen resolution.
/// - @utmr : The referring URL.
/// - @utmcc : Cookie values.
/// - @utmp : Page request.
/// ---------------------------
/// How to Use
/// i.e.
/// GoogleAnalyticsHelper.Settings("XX-XXXXXX-X","www.game.example");
/// GoogleAnalyticsHelper.LogPage("page_name/sub_page_name");
/// GoogleAnalyticsHelper.LogEvent("page_name", "Action", "Movement", "", -1);
/// </summary> 
public static class GoogleAnalyticsHelper
{
    //Modify for site settings
    private static string accountid = "UA-XXXXXX-X";
    /// <summary>
    /// Replaced by Settings; LogEvent does nothing while this is empty.
    /// </summary>
    private static string domain = "http://www.solmeno.com";

    /// <summary>
    /// Empty means no session id yet; the Session getter fills it on first read and keeps it for
    /// the rest of the process.
    /// </summary>
    private static string session = string.Empty;
    private static string Session
    {
        get
        {
            if (session.Equals(string.Empty))
            {
                // Upper bound is exclusive, so the id lies in 0 to 2147483646.
                session = Random.Range(0, int.MaxValue) + string.Empty;
            }
            return session;
        }
    }

    public static void Settings(string p_accountid,string p_domain)
    {
        domain = p_domain;
        accountid = p_accountid;
    }

    private static Hashtable requestParams = new Hashtable();

    #region Class public methods.

    /// <summary> 
    /// Page.
    /// </summary>
    public static void LogPage(string page)
    {
        // An empty category and action means no utme or utmt parameter, so the hit is a page view.
        LogEvent(page, string.Empty, string.Empty, string.Empty, 0);
    }

    /// <summary> 
    /// Event.
    /// </summary>
    public static void LogEvent(string page, string category, string action, string opt_label, int opt_value)
    {
        if (domain.Length == 0) return;
        int rand = Random.Range(10000000, 99999999);
        // Also reused as utmhid, so both parameters carry the same number in one request.
        long randomNumber = Random.Range(1000000000, 2000000000);
        long epochTime = GetEpochTime();
        string equals = "%3D";
        string spliter = "%7C";
        // The same epoch second fills all three timestamp slots of the __utma value.
        string StandardCookiePartB = rand + "." + randomNumber + "." + epochTime + "." + epochTime + "." + epochTime + ".2" + WWW.EscapeURL(";") + WWW.EscapeURL("+");
        string StandardCookiePartZ = "utmcsr" + equals + "(direct)" + spliter + "utmccn" + equals + "(direct)" + spliter + "utmcmd" + equals + "(none)" + WWW.EscapeURL(";");
        string AdvancedZUTMZ = rand +"."+ epochTime + ".2.2.2." + StandardCookiePartZ;
        // An empty page name falls back to the loaded scene's name.
        if (page.Length == 0) page = Application.loadedLevelName;

        // The table is shared and static, so it is cleared first; Hashtable.Add throws on a key
        // that is already present.
        requestParams.Clear();
        requestParams.Add("utmwv", "5.3.8");
		requestParams.Add("utmn", randomNumber + "");
        requestParams.Add("utmhn", WWW.EscapeURL(domain)); 
		requestParams.Add("utmcs", "ISO-8859-1");
        requestParams.Add("utmsr", Screen.currentResolution.width + "x" + Screen.currentResolution.height);
        requestParams.Add("utmsc", "24-bit");
        requestParams.Add("utmul", "nl");
        requestParams.Add("utmje", "0");
        requestParams.Add("utmfl", "-");
		requestParams.Add("utmdt",WWW.EscapeURL(page));
		requestParams.Add("utmhid", randomNumber + "");
        requestParams.Add("utmr", "-");
        
        double secondsSinceEpoch = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
		string time = secondsSinceEpoch + string.Empty;        
        // The session id is joined straight onto the page text with no separator, so the page
        // string is expected to begin with its own "&" (TrackingContainer passes
        // "&GameNumber=...").
        requestParams.Add("utmp",WWW.EscapeURL("/irt/android/?Player=" + SystemInfo.deviceUniqueIdentifier + "&Session=" + Session + page + "&TimeStamp=" + time));
        
		requestParams.Add("utmac", accountid);
        requestParams.Add("utmcc", "__utma"+ equals + StandardCookiePartB + "__utmz" + equals + AdvancedZUTMZ);
		
        // An event needs both a category and an action; if either is empty, the hit is sent as a
        // page view.
        if (category.Length > 0 && action.Length > 0)
        {
            string eventVar = "5(" + category + "*" + action;
            // The value is only sent together with a label, e.g. ("a","b","c",5) gives
            // "5(a*b*c)(5)" and ("a","b","",5) gives "5(a*b)".
            if (opt_label.Length > 0)
                eventVar += "*" + opt_label + ")(" + opt_value + ")";
            else
                eventVar += ")";
			
			requestParams.Add("utme", eventVar);
            requestParams.Add("utmt", "event");
        }
        ArrayList ary = new ArrayList();
        // Hashtable key order is not defined, so parameter order in the URL can vary between hits.
        foreach (string k in requestParams.Keys)
        {
            ary.Add(k + "=" + requestParams[k]);
        }
        string url = "http://www.google-analytics.com/__utm.gif?" + string.Join("&", (string[])ary.ToArray(typeof(string)));
        // The request starts on construction; its result is never read.
        WWW request = new WWW(url);
    }
    #endregion
    #region Unclassed public methods.

    /// <summary>
    /// Returns epoch time since January 1st, 1970 midnight
    /// </summary>
    /// <returns></returns>
    private static long GetEpochTime()
    {
        System.DateTime now = System.DateTime.Now;
        System.DateTime resultBefore = System.Convert.ToDateTime("1/1/1970 0:00:00 AM");
        System.TimeSpan sinceJan_1_1970 = now.Subtract(resultBefore);
        // Counts whole seconds from local time, unlike the UTC timestamp used in utmp, e.g. 1 day
        // 2 h 3 min 4 s gives 93784.
        return (((sinceJan_1_1970.Days * 24 + sinceJan_1_1970.Hours) * 60 + sinceJan_1_1970.Minutes) * 60) + sinceJan_1_1970.Seconds;
    }
    #endregion
}
