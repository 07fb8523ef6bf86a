// Stand-in for SharePoint 2010's Microsoft.SharePoint, not SharePoint itself: only the members the
// web part calls. Site collections and their users are read from the farm file (see SPFarm).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        /// <summary>Runs the code as it is: this host has no other account to run it under.</summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }

    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties)
        {
        }
    }

    public class SPFeatureReceiverProperties
    {
    }

    public class SPContext
    {
        /// <summary>The context of the current web request, or null outside one.</summary>
        public static SPContext Current => HttpContext.Current == null ? null : new SPContext();

        public SPSite Site => new SPSite(HttpContext.Current.Request.Url.ToString());
    }

    public class SPSite : IDisposable
    {
        private readonly XElement site;

        /// <summary>Opens the site collection with the longest path that starts the URL's path.</summary>
        public SPSite(string requestUrl)
        {
            var uri = new Uri(requestUrl);
            site = SPFarm.Local.Root.Elements("site")
                .Where(s => uri.AbsolutePath.StartsWith((string)s.Attribute("url"), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(s => ((string)s.Attribute("url")).Length)
                .FirstOrDefault() ?? throw new FileNotFoundException("No site collection is found at " + requestUrl);
            Url = uri.GetLeftPart(UriPartial.Authority) + ((string)site.Attribute("url")).TrimEnd('/');
        }

        public string Url { get; }

        public Guid ID => (Guid)site.Attribute("id");

        public SPWeb OpenWeb()
        {
            return new SPWeb(site);
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        private readonly XElement site;

        internal SPWeb(XElement site)
        {
            this.site = site;
        }

        public SPUserCollection AllUsers => new SPUserCollection(site.Elements("user").Select(user => new SPUser(user)));

        public void Dispose()
        {
        }
    }

    public class SPUserCollection : List<SPUser>
    {
        internal SPUserCollection(IEnumerable<SPUser> users) : base(users)
        {
        }
    }

    public class SPUser
    {
        private readonly XElement user;

        internal SPUser(XElement user)
        {
            this.user = user;
        }

        public string LoginName => (string)user.Attribute("login");

        public bool IsSiteAdmin => (bool?)user.Attribute("siteAdmin") ?? false;

        public bool IsDomainGroup => (bool?)user.Attribute("domainGroup") ?? false;
    }
}
