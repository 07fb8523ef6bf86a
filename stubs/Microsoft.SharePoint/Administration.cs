// Stand-in for SharePoint 2010's Microsoft.SharePoint.Administration, not SharePoint itself: only
// the members the web part calls. The farm's configuration database is one small XML file whose
// path the SHAREPOINT_FARM_FILE environment variable sets; example/farm.xml shows its form.
using System;
using System.Collections;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public class SPFarm
    {
        private readonly string path = Environment.GetEnvironmentVariable("SHAREPOINT_FARM_FILE");
        internal readonly XElement Root;

        private SPFarm()
        {
            Root = XElement.Load(path);
            foreach (XElement property in Root.Elements("property"))
                Properties[(string)property.Attribute("key")] = (string)property.Attribute("value");
        }

        /// <summary>The farm as its file holds it now.</summary>
        public static SPFarm Local => new SPFarm();

        public Guid Id => (Guid)Root.Attribute("id");

        public Hashtable Properties { get; } = new Hashtable();

        /// <summary>Writes the property bag back to the farm file.</summary>
        public void Update()
        {
            Root.Elements("property").Remove();
            foreach (DictionaryEntry property in Properties)
                Root.Add(new XElement("property", new XAttribute("key", property.Key), new XAttribute("value", property.Value)));
            Root.Save(path);
        }
    }

    public class SPServer
    {
        /// <summary>This machine, the farm's only server.</summary>
        public static SPServer Local => new SPServer { Id = (Guid)SPFarm.Local.Root.Attribute("serverId") };

        public Guid Id { get; private set; }
    }

    public class SPAdministrationWebApplication
    {
        public static SPAdministrationWebApplication Local => new SPAdministrationWebApplication();

        /// <summary>The central administration site, at the farm file's centralAdministrationUrl.</summary>
        public SPSite[] Sites => new[] { new SPSite((string)SPFarm.Local.Root.Attribute("centralAdministrationUrl")) };
    }
}
