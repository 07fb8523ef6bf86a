using System;
using System.Web.UI;
using Microsoft.SharePoint.WebPartPages;
using System.ComponentModel;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
namespace Jaldevex.FontsizeChange.FontsizeChange
{
    [ToolboxItemAttribute(false)]
    public class FontsizeChange : WebPart
    {
        // Visual Studio might automatically update this path when you change the Visual Web Part project item.
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/Jaldevex.FontsizeChange/FontsizeChange/FontsizeChangeUserControl.ascx";

        protected override void CreateChildControls()
        {

            // The user control path must match where the control template is deployed.
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
        /// <summary>
        /// The custom license link pane is listed before the standard web part settings pane.
        /// </summary>
        public override Microsoft.SharePoint.WebPartPages.ToolPart[] GetToolParts()
        {
            return new Microsoft.SharePoint.WebPartPages.ToolPart[]
            {
                new ToolPart(), new WebPartToolPart()
            };
            
        }
    }
}
namespace Jaldevex.FontsizeChange
{
    class ToolPart : Microsoft.SharePoint.WebPartPages.ToolPart
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            //Set the title of the tool part
            this.Title = "License Management";
            //Call the CreateChildControl method of the toolpart
            //EnsureChildControls method ensures that CreateChildControls method is called only if the child controls are not created
            this.EnsureChildControls();
        }
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            var webApp = SPAdministrationWebApplication.Local;
            // The license page is served from the first site collection of the Central
            // Administration web application.
            var topLevelSite = webApp.Sites[0];

            //Id of current site collection
            SPSite site = new SPSite(SPContext.Current.Site.Url);
            string siteId = site.ID.ToString();

            //Id of the current farm server
            SPServer server = SPServer.Local;
            string serverId = server.Id.ToString();

            // The fid query value is passed to the license page as a fixed identifier.
            Controls.Add(new LiteralControl("<a href='" + topLevelSite.Url + "/_admin/Jaldevex.FontsizeChangePL/ProductLicense.aspx?fid=aea92c5f-c0a7-40b6-b4b0-dcac961d9a65' target='_blank'>Click here to navigate to the license management page.</a><br /><br />"));
            // Both site objects opened in this method are closed after the link is built.
            topLevelSite.Close();
            site.Close();
        }
    }
}
