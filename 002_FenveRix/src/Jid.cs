using System;
using System.Collections.Generic;


namespace FenveRix
{
    /// <summary>
    /// An XMPP address split into name, domain and resource.
    /// </summary>
    public class Jid
    {
        private String name;
        private String domain;
        private String resource;
        /// <summary>
        /// Either separator splits, so a resource containing '@' or '/' is cut short.
        /// </summary>
        private char [] delimiters = new char[] {'@', '/'};
        /// <summary>
        /// Used when a raw address has no '@' part.
        /// </summary>
        private const String defaultDomain = "play.kumagames.example";

        //Automatically parse raw jid
        public Jid (String jid)
        {
            ParseRawJid(jid);

        }
    
        //Arbitraty Jid
        public Jid(String name, String domain, String resource)
        {
            // if name is null, we need to make it empty for ParseRawJid method based on message instance
            this.name = (name == null)? "" : name;
            this.domain = domain;
            this.resource = resource;
        }

        public String GetName()
        {
            return name;
        }
    
        public String GetDomain()
        {
            return domain;
        }
        
        public String GetResource()
        {
            return resource;
        }
    
        public bool IsValid()
        {
            // Returns true when both the name and the domain are set.
            return (name != string.Empty && domain != string.Empty);
        }
    
        public bool isEqual(Jid jid)
        {
            // Resource is ignored, so two sessions of one account compare equal.
            return (jid.GetName() == name && jid.GetDomain() == domain);
        }
     
        public String GetFullJid()
        {
            String fullJid = name + '@' + domain;
            // Resource is appended only when there is one.
            if (!string.IsNullOrEmpty(resource))
                fullJid = fullJid + '/' + resource;
            return fullJid;
        }

        public String GetJidNoResource()
        {
            String fullJid = name + '@' + domain;
            return fullJid;
        }
    
        // private methods
        // parse string into jid format and keep track of each element
        bool ParseRawJid(String rawJid)
        {
            // clear old strings
            if (name != null) {name.Remove(0);}
            // string.Remove returns a new string and leaves the field as it was; the later
            // assignments replace it anyway.
            if (domain != null) {domain.Remove(0);}
            if (resource != null) {resource.Remove(0);}
            
            // split into components delimited by delimiters
            String [] jidComps = rawJid.Split(delimiters);
            int size = jidComps.Length;
    
            // we should have three (some restrictions in XMPP may apply)
            name = jidComps[0];
            // "bob" gives domain play.kumagames.example; "bob@host/pc" gives bob, host, pc.
            if (size > 1)
                domain = jidComps[1];
            else
                domain = defaultDomain;
    
            // Without a third part, resource keeps null.
            if (size > 2)
                resource = jidComps[2];
    
            return true;
        }
    }
}
