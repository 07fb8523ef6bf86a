<%@ Control Language="C#" AutoEventWireup="true" Inherits="Jaldevex.FontsizeChange.FontsizeChange.FontsizeChangeUserControl" %>
<asp:Literal ID="LicenseStatus" runat="server" />
<input type="hidden" id="lblLicenseCheck" runat="server" value="1" />
<img id="smallimage" runat="server" src="/_layouts/images/Jaldevex.FontsizeChange/font_size_small_disabled.gif" alt="Smaller text" />
<img id="mediumimage" runat="server" src="/_layouts/images/Jaldevex.FontsizeChange/font_size_medium_disabled.gif" alt="Normal text" />
<img id="largeimage" runat="server" src="/_layouts/images/Jaldevex.FontsizeChange/font_size_large_disabled.gif" alt="Larger text" />
<script type="text/javascript">
    // The buttons' handlers step the page's text size by 10% between 70% and 150% of its own size,
    // and change nothing while lblLicenseCheck holds "1", the blocked state.
    var fontSizePercent = 100;
    function setFontSize(percent) {
        if (document.getElementById('<%= lblLicenseCheck.ClientID %>').value == '1')
            return;
        fontSizePercent = Math.min(150, Math.max(70, percent));
        document.body.style.fontSize = fontSizePercent == 100 ? '' : fontSizePercent + '%';
    }
    function increaseFontSize() { setFontSize(fontSizePercent + 10); }
    function decreaseFontSize() { setFontSize(fontSizePercent - 10); }
    function normalSize() { setFontSize(100); }
</script>
