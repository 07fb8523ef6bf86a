// Stand-in for SharePoint 2010's Microsoft.SharePoint.WebPartPages, not SharePoint itself: only the
// members the web part calls.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        /// <summary>The panes of the web part's tool pane, in the order they are shown.</summary>
        public virtual ToolPart[] GetToolParts()
        {
            return new ToolPart[] { new WebPartToolPart() };
        }

        /// <summary>Stored as it is: Mono's getter throws, and rendering reads it.</summary>
        public override ContentDirection Direction { get; set; }
    }

    /// <summary>A pane of the tool pane, shown under its Title.</summary>
    public class ToolPart : Control
    {
        public string Title { get; set; }
    }

    /// <summary>The standard pane of a web part's settings.</summary>
    public class WebPartToolPart : ToolPart
    {
        public WebPartToolPart()
        {
            Title = "Appearance";
        }
    }
}
