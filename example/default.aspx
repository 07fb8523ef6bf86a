<%@ Page Language="C#" %>
<%@ Register TagPrefix="Jaldevex" Namespace="Jaldevex.FontsizeChange.FontsizeChange" Assembly="Jaldevex.FontsizeChange" %>
<script runat="server">
    // In edit mode (?ToolPaneView=2) the tool pane shows the web part's tool parts, each under its Title.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["ToolPaneView"] != "2")
            return;
        foreach (Microsoft.SharePoint.WebPartPages.ToolPart part in FontsizeChangeWebPart.GetToolParts())
        {
            var title = new Literal();
            ToolPane.Controls.Add(title);
            ToolPane.Controls.Add(part);
            title.Text = "<h3>" + HttpUtility.HtmlEncode(part.Title) + "</h3>";
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Font size web part</title>
</head>
<body>
    <form runat="server">
        <Jaldevex:FontsizeChange ID="FontsizeChangeWebPart" runat="server" />
        <p>This is the page's text. The three buttons above make it smaller, bring it back to its own size, or make it bigger.</p>
        <asp:Panel ID="ToolPane" runat="server" />
    </form>
</body>
</html>
