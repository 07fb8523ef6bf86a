<%@ Application Language="C#" %>
<script runat="server">
    // SharePoint runs the feature receiver when the feature is activated; this host does so at start.
    void Application_Start(object sender, EventArgs e)
    {
        new Jaldevex.FontsizeChange.Features.FontsizeChange.FontsizeChangeEventReceiver().FeatureActivated(new Microsoft.SharePoint.SPFeatureReceiverProperties());
    }
</script>
