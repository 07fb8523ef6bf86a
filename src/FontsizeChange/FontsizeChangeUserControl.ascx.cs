/*
 * Decides on each load whether the three font-size buttons work, and shows a status banner about
 * the product license. The licenses are signed strings in the local farm's property bag. Each one
 * is Base64-decoded, opened with an RSA public key, and split on ';' into kind, owner id, user
 * limit, start date and end date. CheckLicense picks which server, farm or site-collection license
 * to test and in what order, and falls back to a trial-date check when none exists. Each check
 * writes its result straight into the banner, the hidden field and the three images. Because of
 * that, whichever check runs last decides what the page shows.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Text;
using Jaldevex.FontsizeChangePL;
using System.Globalization;
using System.Web;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Web.UI.HtmlControls;

namespace Jaldevex.FontsizeChange.FontsizeChange
{
    public class FontsizeChangeUserControl : UserControl
    {
        /// <summary>
        /// Banner markup for license problems or coming expiry. It is hidden before every check,
        /// and only a check that reaches a status branch makes it visible.
        /// </summary>
        protected Literal LicenseStatus;
        /// <summary>
        /// Hidden form field that the checks set to "1" when the buttons are disabled and "0" when
        /// they are enabled.
        /// </summary>
        protected HtmlInputHidden lblLicenseCheck;
        /// <summary>
        /// The three font-size buttons. An enabled state sets the normal image and an onclick that
        /// calls a client script function. A disabled state swaps in the _disabled image and an
        /// empty onclick.
        /// </summary>
        protected HtmlImage smallimage;
        protected HtmlImage mediumimage;
        protected HtmlImage largeimage;

        private DateTime _lastSetDate = DateTime.MinValue;
        private DateTime _ChangePwdAfter = DateTime.MinValue;
        private DateTime pwdExpiry = DateTime.MinValue;
        private TimeSpan _maxPwdAge = TimeSpan.MaxValue;
        private TimeSpan _minPwdAge = TimeSpan.MinValue;
        /// <summary>
        /// Holds the public key that every decode step uses. OnInit and Page_Load both load it
        /// before calling CheckLicense, so no check runs without it.
        /// </summary>
        RSAEncryption myRsa = new RSAEncryption();
        /// <summary>
        /// Fields of the last decoded license, shared across methods. Every check and date getter
        /// overwrites it, and userCount reads index 2 from whatever the preceding check left here.
        /// userCount therefore has to run right after the check whose user limit it should enforce.
        /// </summary>
        string[] lsplit;
        int t = 0;

        /// <summary>
        /// The local farm, taken when the control is built. Its Properties hashtable holds every
        /// license and trial value read below.
        /// </summary>
        SPFarm frm = SPFarm.Local;
        /// <summary>
        /// Target of the link in every banner. It stays empty until Page_Load fills it on a first
        /// request. Banners built during the OnInit check, and on every postback, therefore carry
        /// an empty href.
        /// </summary>
        string licenselink = "";
        TextInfo myTI = new CultureInfo("en-US", false).TextInfo;
        ScriptManager scriptManager = new ScriptManager();

        /// <summary>
        /// On the first request only, builds the license-page link and then reruns the whole
        /// license check. This second run, after OnInit's, is the one whose banners contain the
        /// link, and its writes replace those from OnInit.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Public key in the XML format that LoadPublicFromXml takes. OnInit holds the same
            // literal, so a key change has to be made in both places.
            string modulus = "<RSAKeyValue><Modulus>tikRFsJkfCcUbEtb0USM2xbUmaMa+ft1nx3PI7qr2IrAKWQxOaBOl5o4pGL6Fxiz2nyBewV/0pYeIavSTLYwyzCjfTucQnAnEiJz1MA88Y3owGlj1vK98ndDSsSbizxGK+W6Vb5o7qGP8ncZGqbScoZYLS4DbwshkqRZ+yQH9Hc=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            #region "Impersonate"
            using (Impersonate())
            #endregion
            {
                // Postbacks skip this block, so on them only the OnInit check applies and
                // licenselink stays empty.
                if (!IsPostBack)
                {
                    using (SPSite site = new SPSite(SPContext.Current.Site.Url))
                    {
                        SPAdministrationWebApplication admWebApp = SPAdministrationWebApplication.Local;
                        // The first site collection of the Central Administration web application
                        // supplies the base URL for the license page.
                        using (SPSite topLevelSite = admWebApp.Sites[0])
                        {
                            SPServer srv = SPServer.Local;
                            string serverId = srv.Id.ToString();
                            string siteId = site.ID.ToString();
                            // Built from the admin site URL plus a fixed page path and query
                            // string. Nothing here depends on the current site or server.
                            licenselink = topLevelSite.Url + "/_admin/Jaldevex.FontsizeChangePL/ProductLicense.aspx?fid=aea92c5f-c0a7-40b6-b4b0-dcac961d9a65";
                        }
                    }
                    myRsa.LoadPublicFromXml(modulus);
                    // Hidden by default, so that a check which matches no branch leaves no stale
                    // banner behind.
                    LicenseStatus.Visible = false;
                    CheckLicense();
                }
            }
        }

        /// <summary>
        /// Impersonates where the framework can; Mono has no impersonation and throws
        /// NotImplementedException, and a using block takes the null returned then.
        /// </summary>
        private static IDisposable Impersonate()
        {
            try
            {
                return System.Web.Hosting.HostingEnvironment.Impersonate();
            }
            catch (NotImplementedException)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the license check on every request, postbacks included, before Page_Load. It calls
        /// the base first so the declared child controls exist when the checks write to them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            #region "Impersonate"
            using (Impersonate())
            #endregion
            {
                string modulus = "<RSAKeyValue><Modulus>tikRFsJkfCcUbEtb0USM2xbUmaMa+ft1nx3PI7qr2IrAKWQxOaBOl5o4pGL6Fxiz2nyBewV/0pYeIavSTLYwyzCjfTucQnAnEiJz1MA88Y3owGlj1vK98ndDSsSbizxGK+W6Vb5o7qGP8ncZGqbScoZYLS4DbwshkqRZ+yQH9Hc=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

                // This must come before CheckLicense: every PublicDecryption call below uses the
                // key loaded here.
                myRsa.LoadPublicFromXml(modulus);
                LicenseStatus.Visible = false;
                CheckLicense();
            }
            // Makes sure child controls are created after the check has set their images and
            // attributes.
            this.EnsureChildControls();
        }

        /// <summary>
        /// Trial mode, used only when no license key exists. The stored trial date counts as the
        /// start of a 30-day window. Before the start the trial is treated as invalid, after 30
        /// days as expired, and in between the buttons are enabled with a countdown. It returns
        /// true only in the enabled case.
        /// </summary>
        protected bool CheckTrialLicense()
        {
            bool boolValue = false;
            #region "Impersonate"
            using (Impersonate())
            #endregion
            {
                // Reads the trial date stored in the farm properties. A missing key gives null
                // from the hashtable, and Convert.ToDateTime(null) gives DateTime.MinValue, which
                // the next test treats as "no trial".
                DateTime endDate = Convert.ToDateTime(frm.Properties["Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_Date"]);
                if (endDate != DateTime.MinValue)
                {
                    // Trial over once more than 30 days have passed since the stored date. For
                    // example, a date of the 1st is past this test from the 31st onward, at the
                    // same time of day.
                    if (DateTime.Now > endDate.AddDays(30))
                    {
                        lblLicenseCheck.Value = "1";
                        LicenseStatus.Visible = true;
                        LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s4' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_1' role='alert' title='Very Important' tabindex='0'><span id='status_1_hiddenPriMsg' class='ms-hidden'>Very Important Status</span><b><a href='" + licenselink + "' target='_blank' >Your trial license for the product has expired.</a></b>&nbsp;<span id='status_1_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                        smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small_disabled.gif";
                        smallimage.Attributes.Add("onclick", "");
                        mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium_disabled.gif";
                        mediumimage.Attributes.Add("onclick", "");
                        largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large_disabled.gif";
                        largeimage.Attributes.Add("onclick", "");
                        boolValue = false;
                    }
                    else if (DateTime.Now < endDate)
                    {
                        // A stored date still in the future is reported as an invalid trial, and
                        // the buttons stay disabled.
                        lblLicenseCheck.Value = "1";

                        LicenseStatus.Visible = true;
                        LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s4' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_1' role='alert' title='Very Important' tabindex='0'><span id='status_1_hiddenPriMsg' class='ms-hidden'>Very Important Status</span><b><a href='" + licenselink + "' target='_blank'>Invalid Trial License.</a></b>&nbsp;<span id='status_1_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                        smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small_disabled.gif";
                        smallimage.Attributes.Add("onclick", "");
                        mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium_disabled.gif";
                        mediumimage.Attributes.Add("onclick", "");
                        largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large_disabled.gif";
                        largeimage.Attributes.Add("onclick", "");
                        boolValue = false;
                    }
                    else
                    {
                        lblLicenseCheck.Value = "0";

                        // Days elapsed since the stored date are subtracted from 30. For example,
                        // 10 days and 5 hours elapsed gives Values.Days = 10, so the banner says
                        // 20 day(s).
                        TimeSpan Values = DateTime.Now.Subtract(endDate);
                        int value = 30 - Values.Days;

                        LicenseStatus.Visible = true;
                        LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s3' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_2' role='alert' title='Important' tabindex='0'><span id='status_2_hiddenPriMsg' class='ms-hidden'>Important Status</span><b><a href='" + licenselink + "' target='_blank'>Your trial license for the product will expire in " + value + " day(s).</a></b>&nbsp;<span id='status_2_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                        smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small.gif";
                        smallimage.Attributes.Add("onclick", "javascript:decreaseFontSize();return false;");
                        mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium.gif";
                        mediumimage.Attributes.Add("onclick", "javascript:normalSize();return false;");
                        largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large.gif";
                        largeimage.Attributes.Add("onclick", "javascript:increaseFontSize();return false;");
                        boolValue = true;
                    }
                }
                else
                {
                    // No trial date at all: the buttons are disabled without any banner, so the
                    // page shows no message explaining it.
                    LicenseStatus.Visible = false;
                    lblLicenseCheck.Value = "1";
                    smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small_disabled.gif";
                    smallimage.Attributes.Add("onclick", "");
                    mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium_disabled.gif";
                    mediumimage.Attributes.Add("onclick", "");
                    largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large_disabled.gif";
                    largeimage.Attributes.Add("onclick", "");
                    boolValue = false;
                }
            }
            return boolValue;
        }

        /// <summary>
        /// Tests the license stored under the given farm property key as a server license for this
        /// machine. Only a decoded string of kind "Server" whose id matches the local server's id
        /// without hyphens changes the UI. The method returns true only while the current time lies
        /// between the start and end dates.
        /// </summary>
        protected bool CheckServerLicense(string str)
        {
            bool boolValue = false;
            #region "Impersonate"
            using (Impersonate())
            #endregion
            {
                try
                {
                    #region "Check Server License"
                    // An empty key skips everything, and the method returns false without touching
                    // the UI.
                    if (!String.IsNullOrEmpty(str))
                    {
                        // A missing key yields an empty string here, which decodes to an empty
                        // array and then fails inside the inner try.
                        string signatureValue = Convert.ToString(frm.Properties[str]);

                        lsplit = null;
                        try
                        {
                            // Any error in decoding, decrypting, indexing or date parsing inside
                            // this inner try is swallowed. boolValue stays false and the UI keeps
                            // whatever an earlier check set.
                            byte[] data = Convert.FromBase64String(signatureValue);
                            byte[] dataOutput = null;

                            dataOutput = myRsa.PublicDecryption(data);

                            string filterString = Encoding.UTF8.GetString(dataOutput);
                            // A decoded text equal to the stored text counts as not decoded, and
                            // the value is ignored.
                            if (filterString != signatureValue)
                            {
                                // Field layout used below: [0] license kind, [1] owner id without
                                // hyphens, [2] user limit, [4] start date, [5] end date. Index 3
                                // is not read in this class.
                                lsplit = filterString.Split(';');
                                if (lsplit.Length > 0)
                                {
                                    if (lsplit[0] == "Server")
                                    {
                                        SPServer server = SPServer.Local;
                                        // server.Id is a Guid whose hyphens are removed so that it
                                        // can be compared with the 32-character id in field 1.
                                        if (Convert.ToString(server.Id).Replace("-", "") == lsplit[1].ToString())
                                        {
                                            t = 1;

                                            // A start date still in the future is reported as an
                                            // invalid license, and the buttons are disabled.
                                            if (DateTime.Now < Convert.ToDateTime(lsplit[4]))
                                            {
                                                lblLicenseCheck.Value = "1";
                                                LicenseStatus.Visible = true;
                                                LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s4' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_1' role='alert' title='Very Important' tabindex='0'><span id='status_1_hiddenPriMsg' class='ms-hidden'>Very Important Status</span><b><a href='" + licenselink + "' target='_blank'>Invalid License.</a></b>&nbsp;<span id='status_1_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                                                smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small_disabled.gif";
                                                smallimage.Attributes.Add("onclick", "");
                                                mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium_disabled.gif";
                                                mediumimage.Attributes.Add("onclick", "");
                                                largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large_disabled.gif";
                                                largeimage.Attributes.Add("onclick", "");
                                                boolValue = false;
                                            }
                                            else if (DateTime.Now < Convert.ToDateTime(lsplit[5]))
                                            {
                                                // One day is added to the time left, so a partial
                                                // last day counts as a whole day. For example, an
                                                // end 5 days 3 hours away gives ts.Days = 6, and the
                                                // banner says 6 day(s). A warning appears only when
                                                // the result is between 1 and 30 days.
                                                TimeSpan ts = Convert.ToDateTime(lsplit[5]).Subtract(DateTime.Now);
                                                TimeSpan tstwo = new TimeSpan(1, 0, 0, 0, 0);
                                                ts = ts.Add(tstwo);
                                                if (Math.Abs(ts.Days) <= 30 && Math.Abs(ts.Days) > 0)
                                                {
                                                    LicenseStatus.Visible = true;
                                                    LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s3' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_2' role='alert' title='Important' tabindex='0'><span id='status_2_hiddenPriMsg' class='ms-hidden'>Important Status</span><b><a href='" + licenselink + "' target='_blank'>Your server license for the product will expire in " + Math.Abs(ts.Days) + " day(s).</a></b>&nbsp;<span id='status_2_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                                                }
                                                else
                                                {
                                                    LicenseStatus.Visible = false;
                                                }
                                                // A valid server license enables the buttons
                                                // directly. Unlike the farm and site-collection
                                                // paths, it does not call userCount, so field 2 is
                                                // not enforced here.
                                                lblLicenseCheck.Value = "0";
                                                smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small.gif";
                                                smallimage.Attributes.Add("onclick", "javascript:decreaseFontSize();return false;");
                                                mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium.gif";
                                                mediumimage.Attributes.Add("onclick", "javascript:normalSize();return false;");
                                                largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large.gif";
                                                largeimage.Attributes.Add("onclick", "javascript:increaseFontSize();return false;");
                                                boolValue = true;
                                            }
                                            else if (DateTime.Now > Convert.ToDateTime(lsplit[5]))
                                            {
                                                // The current time is past the end date. If it
                                                // equals the end date to the tick, none of the three
                                                // branches runs, and the method returns false
                                                // without touching the UI.
                                                lblLicenseCheck.Value = "1";
                                                LicenseStatus.Visible = true;
                                                LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s4' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_1' role='alert' title='Very Important' tabindex='0'><span id='status_1_hiddenPriMsg' class='ms-hidden'>Very Important Status</span><b><a href='" + licenselink + "' target='_blank'>Your server license has been expired.</a></b>&nbsp;<span id='status_1_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                                                smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small_disabled.gif";
                                                smallimage.Attributes.Add("onclick", "");
                                                mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium_disabled.gif";
                                                mediumimage.Attributes.Add("onclick", "");
                                                largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large_disabled.gif";
                                                largeimage.Attributes.Add("onclick", "");
                                                boolValue = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                    #endregion
                }
                catch (Exception)
                {
                    // Reached only for errors raised outside the inner try. It disables the
                    // buttons with an "Invalid License" banner but does not set the return value,
                    // which is still false.
                    lblLicenseCheck.Value = "1";
                    LicenseStatus.Visible = true;
                    LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s4' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_1' role='alert' title='Very Important' tabindex='0'><span id='status_1_hiddenPriMsg' class='ms-hidden'>Very Important Status</span><b><a href='" + licenselink + "' target='_blank'>Invalid License.</a></b>&nbsp;<span id='status_1_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                    smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small_disabled.gif";
                    smallimage.Attributes.Add("onclick", "");
                    mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium_disabled.gif";
                    mediumimage.Attributes.Add("onclick", "");
                    largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large_disabled.gif";
                    largeimage.Attributes.Add("onclick", "");
                }
            }
            return boolValue;
        }

        /// <summary>
        /// Tests the given farm property key as a license for the current site collection. Unlike
        /// the other checks, it does not test field 0, so any decoded license whose id field
        /// matches this site collection's id is accepted. On success it delegates enabling or
        /// disabling to userCount and returns true, even when the user limit then disables the
        /// buttons.
        /// </summary>
        protected bool CheckSiteCollectionLicense(string str)
        {
            bool boolValue = false;
            try
            {
                #region "Impersonate"
                using (Impersonate())
                #endregion
                {
                    #region "Check Site Collecion License"
                    if (!String.IsNullOrEmpty(str))
                    {
                        string signatureValue = Convert.ToString(frm.Properties[str]);
                        lsplit = null;
                        try
                        {
                            byte[] data = Convert.FromBase64String(signatureValue);
                            byte[] dataOutput = null;

                            dataOutput = myRsa.PublicDecryption(data);

                            string filterString = Encoding.UTF8.GetString(dataOutput);
                            if (filterString != signatureValue)
                            {
                                // The SPSite opened below is released through Close after the
                                // comparison. An exception thrown before that line goes to the
                                // catch and skips the Close.
                                lsplit = filterString.Split(';');
                                if (lsplit.Length > 0)
                                {
                                    SPSite site = new SPSite(SPContext.Current.Site.Url);
                                    // The site collection's Guid, without hyphens, must equal
                                    // field 1 of the decoded string.
                                    if (Convert.ToString(site.ID).Replace("-", "") == lsplit[1].ToString())
                                    {
                                        t = 1;

                                        if (DateTime.Now < Convert.ToDateTime(lsplit[4]))
                                        {
                                            lblLicenseCheck.Value = "1";
                                            LicenseStatus.Visible = true;
                                            LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s4' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_1' role='alert' title='Very Important' tabindex='0'><span id='status_1_hiddenPriMsg' class='ms-hidden'>Very Important Status</span><b><a href='" + licenselink + "' target='_blank'>Invalid License.</a></b>&nbsp;<span id='status_1_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                                            smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small_disabled.gif";
                                            smallimage.Attributes.Add("onclick", "");
                                            mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium_disabled.gif";
                                            mediumimage.Attributes.Add("onclick", "");
                                            largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large_disabled.gif";
                                            largeimage.Attributes.Add("onclick", "");
                                            boolValue = false;
                                        }
                                        else if (DateTime.Now < Convert.ToDateTime(lsplit[5]))
                                        {
                                            TimeSpan ts = Convert.ToDateTime(lsplit[5]).Subtract(DateTime.Now);
                                            TimeSpan tstwo = new TimeSpan(1, 0, 0, 0, 0);
                                            ts = ts.Add(tstwo);
                                            if (Math.Abs(ts.Days) <= 30 && Math.Abs(ts.Days) > 0)
                                            {
                                                LicenseStatus.Visible = true;
                                                LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s3' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_2' role='alert' title='Important' tabindex='0'><span id='status_2_hiddenPriMsg' class='ms-hidden'>Important Status</span><b><a href='" + licenselink + "' target='_blank'>Your site collection license for the product will expire in " + Math.Abs(ts.Days) + " day(s).</a></b>&nbsp;<span id='status_2_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                                            }
                                            else
                                            {
                                                LicenseStatus.Visible = false;
                                            }
                                            // Enabling depends on userCount, which reads the user
                                            // limit from lsplit just set by this call. The buttons
                                            // are enabled only if the site collection is within
                                            // that limit.
                                            userCount();
                                            boolValue = true;
                                        }
                                        else if (DateTime.Now > Convert.ToDateTime(lsplit[5]))
                                        {
                                            lblLicenseCheck.Value = "1";
                                            LicenseStatus.Visible = true;
                                            LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s4' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_1' role='alert' title='Very Important' tabindex='0'><span id='status_1_hiddenPriMsg' class='ms-hidden'>Very Important Status</span><b><a href='" + licenselink + "' target='_blank'>Your site collection license has been expired.</a></b>&nbsp;<span id='status_1_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                                            smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small_disabled.gif";
                                            smallimage.Attributes.Add("onclick", "");
                                            mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium_disabled.gif";
                                            mediumimage.Attributes.Add("onclick", "");
                                            largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large_disabled.gif";
                                            largeimage.Attributes.Add("onclick", "");
                                            boolValue = false;
                                        }
                                    }
                                    site.Close();
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                    #endregion
                }
            }
            catch (Exception) { }

            return boolValue;
        }

        /// <summary>
        /// Counts the users of the web opened from the current site collection's URL, and enables
        /// or disables the buttons by comparing the count with the limit in lsplit[2]. It requires
        /// a preceding check to have filled lsplit. A non-numeric field 2 throws from
        /// Convert.ToInt32, and the caller's handler decides what happens then.
        /// </summary>
        protected void userCount()
        {
            #region "Impersonate"
            using (Impersonate())
            #endregion
            {
                int num = 0;
                using (SPSite site = new SPSite(SPContext.Current.Site.Url))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        // Domain groups, site collection admins and the two named built-in
                        // accounts are excluded. For example, 14 entries of which 2 are admins and
                        // 1 is a domain group give num = 11.
                        SPUserCollection users = web.AllUsers;
                        foreach (SPUser user in users)
                        { if (!user.IsDomainGroup && !user.IsSiteAdmin && user.LoginName != @"NT AUTHORITY\LOCAL SERVICE" && user.LoginName != @"NT AUTHORITY\authenticated users") { ++num; } }

                        // The limit is inclusive. With limit "10", a count of 10 still enables the
                        // buttons and 11 disables them with a user-limit banner.
                        if (num <= Convert.ToInt32(lsplit[2]))
                        {
                            lblLicenseCheck.Value = "0";
                            smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small.gif";
                            smallimage.Attributes.Add("onclick", "javascript:decreaseFontSize();return false;");
                            mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium.gif";
                            mediumimage.Attributes.Add("onclick", "javascript:normalSize();return false;");
                            largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large.gif";
                            largeimage.Attributes.Add("onclick", "javascript:increaseFontSize();return false;");
                        }
                        else
                        {
                            lblLicenseCheck.Value = "1";
                            LicenseStatus.Visible = true;
                            LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s4' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_1' role='alert' title='Very Important' tabindex='0'><span id='status_1_hiddenPriMsg' class='ms-hidden'>Very Important Status</span><b><a href='" + licenselink + "' target='_blank'>No. of users in the site collection exceeded the limit.</a></b>&nbsp;<span id='status_1_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                            smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small_disabled.gif";
                            smallimage.Attributes.Add("onclick", "");
                            mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium_disabled.gif";
                            mediumimage.Attributes.Add("onclick", "");
                            largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large_disabled.gif";
                            largeimage.Attributes.Add("onclick", "");
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Tests the given key as a farm license: kind "Farm" and an id field equal to the local
        /// farm's id without hyphens. It uses the same start and end date rules as the other
        /// checks. Here, though, nothing catches a malformed value, so a bad Base64 string, a
        /// failed decryption, a missing field or an unparsable date throws to CheckLicense and
        /// beyond.
        /// </summary>
        protected bool CheckFarmLicense(string str)
        {
            bool boolValue = false;
            // The stored value is tested for emptiness, not the key name. A missing property
            // therefore returns false without any decoding.
            string signatureValue = Convert.ToString(frm.Properties[str]);

            #region "Check Farm License"
            if (!String.IsNullOrEmpty(signatureValue))
            {
                byte[] data = Convert.FromBase64String(signatureValue);
                byte[] dataOutput = null;
                dataOutput = myRsa.PublicDecryption(data);

                string filterString = Encoding.UTF8.GetString(dataOutput);
                if (filterString != signatureValue)
                {
                    // This method shares the field layout with the server check. It rewrites
                    // lsplit, which userCount reads next.
                    lsplit = filterString.Split(';');
                    if (lsplit.Length > 0)
                    {
                        if (lsplit[0] == "Farm")
                        {
                            if (Convert.ToString(frm.Id).Replace("-", "") == Convert.ToString(lsplit[1]))
                            {
                                t = 1;
                                if (DateTime.Now < Convert.ToDateTime(lsplit[4]))
                                {
                                    lblLicenseCheck.Value = "1";
                                    LicenseStatus.Visible = true;
                                    LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s4' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_1' role='alert' title='Very Important' tabindex='0'><span id='status_1_hiddenPriMsg' class='ms-hidden'>Very Important Status</span><b><a href='" + licenselink + "' target='_blank'>Invalid License</a></b>&nbsp;<span id='status_1_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                                    smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small_disabled.gif";
                                    smallimage.Attributes.Add("onclick", "");
                                    mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium_disabled.gif";
                                    mediumimage.Attributes.Add("onclick", "");
                                    largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large_disabled.gif";
                                    largeimage.Attributes.Add("onclick", "");
                                    boolValue = false;
                                }
                                else if (DateTime.Now < Convert.ToDateTime(lsplit[5]))
                                {
                                    TimeSpan ts = Convert.ToDateTime(lsplit[5]).Subtract(DateTime.Now);
                                    TimeSpan tstwo = new TimeSpan(1, 0, 0, 0, 0);
                                    ts = ts.Add(tstwo);
                                    if (Math.Abs(ts.Days) <= 30 && Math.Abs(ts.Days) > 0)
                                    {
                                        LicenseStatus.Visible = true;
                                        LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s3' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_2' role='alert' title='Important' tabindex='0'><span id='status_2_hiddenPriMsg' class='ms-hidden'>Important Status</span><b><a href='" + licenselink + "' target='_blank'>Your farm license for the product will expire in " + Math.Abs(ts.Days) + " day(s).</a></b>&nbsp;<span id='status_2_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                                    }
                                    else
                                    {
                                        LicenseStatus.Visible = false;
                                    }
                                    lblLicenseCheck.Value = "0";
                                    smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small.gif";
                                    smallimage.Attributes.Add("onclick", "javascript:decreaseFontSize();return false;");
                                    mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium.gif";
                                    mediumimage.Attributes.Add("onclick", "javascript:normalSize();return false;");
                                    largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large.gif";
                                    largeimage.Attributes.Add("onclick", "javascript:increaseFontSize();return false;");
                                    // Enables the buttons first and then lets userCount apply the
                                    // farm license's user limit, which may disable them again. The
                                    // method still returns true in that case.
                                    userCount();
                                    boolValue = true;
                                }
                                else if (DateTime.Now > Convert.ToDateTime(lsplit[5]))
                                {
                                    // Expired farm license: the buttons are disabled and a banner
                                    // is shown. A time exactly equal to the end date falls through
                                    // every branch, and false is returned.
                                    lblLicenseCheck.Value = "1";
                                    LicenseStatus.Visible = true;
                                    LicenseStatus.Text = "<div id='s4-statusbarcontainer'><div id='pageStatusBar' class='s4-status-s4' aria-live='polite' aria-relevant='all' style='display: block; '><span id='status_1' role='alert' title='Very Important' tabindex='0'><span id='status_1_hiddenPriMsg' class='ms-hidden'>Very Important Status</span><b><a href='" + licenselink + "' target='_blank'>Your farm license has been expired.</a></b>&nbsp;<span id='status_1_body'></span>&nbsp;&nbsp;<br></span></div></div>";
                                    smallimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_small_disabled.gif";
                                    smallimage.Attributes.Add("onclick", "");
                                    mediumimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_medium_disabled.gif";
                                    mediumimage.Attributes.Add("onclick", "");
                                    largeimage.Src = "/_layouts/images/Jaldevex.FontsizeChange/font_size_large_disabled.gif";
                                    largeimage.Attributes.Add("onclick", "");
                                    boolValue = false;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            return boolValue;
        }
        #region "Retrieve License Date"

        //Site Collection
        protected void getSiteCollectionLicenseDates(string str, out DateTime sitecollectionSD, out DateTime sitecollectionED)
        {
            // Both outputs stay DateTime.MinValue unless a "SiteCollection" license for this site
            // collection decodes and parses. Any error is swallowed, so callers that compare dates
            // treat a broken license as the earliest possible one.
            sitecollectionSD = DateTime.MinValue;
            sitecollectionED = DateTime.MinValue;
            try
            {
                string signatureValue = Convert.ToString(frm.Properties[str]);

                if (!String.IsNullOrEmpty(signatureValue))
                {
                    byte[] data = Convert.FromBase64String(signatureValue);
                    byte[] dataOutput = null;

                    dataOutput = myRsa.PublicDecryption(data);

                    string filterString = Encoding.UTF8.GetString(dataOutput);
                    if (filterString != signatureValue)
                    {
                        lsplit = filterString.Split(';');
                        if (lsplit.Length > 0)
                        {
                            // Unlike CheckSiteCollectionLicense, this getter does require the kind
                            // field to read "SiteCollection".
                            if (lsplit[0] == "SiteCollection")
                            {
                                SPSite site = new SPSite(SPContext.Current.Site.Url);
                                if (Convert.ToString(site.ID).Replace("-", "") == lsplit[1].ToString())
                                {
                                    sitecollectionSD = Convert.ToDateTime(lsplit[4]);
                                    sitecollectionED = Convert.ToDateTime(lsplit[5]);
                                }
                                site.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        //Server
        protected void getServerLicenseDates(string str, out DateTime serverSD, out DateTime serverED)
        {
            // Same pattern as the site-collection getter, for a "Server" license matching the
            // local server. It also overwrites lsplit, so it must not run between a check and its
            // userCount call.
            serverSD = DateTime.MinValue;
            serverED = DateTime.MinValue;
            try
            {
                string signatureValue = Convert.ToString(frm.Properties[str]);

                if (!String.IsNullOrEmpty(signatureValue))
                {
                    byte[] data = Convert.FromBase64String(signatureValue);
                    byte[] dataOutput = null;

                    dataOutput = myRsa.PublicDecryption(data);

                    string filterString = Encoding.UTF8.GetString(dataOutput);
                    if (filterString != signatureValue)
                    {
                        lsplit = filterString.Split(';');
                        if (lsplit.Length > 0)
                        {
                            if (lsplit[0] == "Server")
                            {
                                SPServer server = SPServer.Local;
                                if (Convert.ToString(server.Id).Replace("-", "") == lsplit[1].ToString())
                                {
                                    serverSD = Convert.ToDateTime(lsplit[4]);
                                    serverED = Convert.ToDateTime(lsplit[5]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        //Farm
        protected void getFarmLicenseDates(string str, out DateTime farmSD, out DateTime farmED)
        {
            // Same pattern for a "Farm" license matching the local farm's id. Every error is
            // caught here, unlike in CheckFarmLicense, and leaves both dates at MinValue.
            farmSD = DateTime.MinValue;
            farmED = DateTime.MinValue;
            try
            {
                string signatureValue = Convert.ToString(frm.Properties[str]);

                if (!String.IsNullOrEmpty(signatureValue))
                {
                    byte[] data = Convert.FromBase64String(signatureValue);
                    byte[] dataOutput = null;

                    dataOutput = myRsa.PublicDecryption(data);

                    string filterString = Encoding.UTF8.GetString(dataOutput);
                    if (filterString != signatureValue)
                    {
                        lsplit = filterString.Split(';');
                        if (lsplit.Length > 0)
                        {
                            if (lsplit[0] == "Farm")
                            {
                                if (Convert.ToString(frm.Id).Replace("-", "") == Convert.ToString(lsplit[1]))
                                {
                                    farmSD = Convert.ToDateTime(lsplit[4]);
                                    farmED = Convert.ToDateTime(lsplit[5]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        #endregion

        /// <summary>
        /// Chooses which licenses to test and in what order, using three farm property keys: a
        /// server key ending in _Licenses_ plus the server Guid, a farm key ending in _License, and
        /// a site-collection key ending in _License_ plus the site Guid. A passing server license
        /// ends the search. Otherwise the farm and site-collection licenses are tried, and on
        /// failure the one with the latest end date is checked again. That last call is the one
        /// whose banner and buttons remain on the page. The trial check runs only when none of the
        /// keys exists.
        /// </summary>
        protected void CheckLicense()
        {
            #region "Impersonate"
            using (Impersonate())
            #endregion
            {
                bool flag = false;
                DateTime serverSD = DateTime.MinValue;
                DateTime serverED = DateTime.MinValue;
                DateTime farmSD = DateTime.MinValue;
                DateTime farmED = DateTime.MinValue;
                DateTime siteCollectionSD = DateTime.MinValue;
                DateTime siteCollectionED = DateTime.MinValue;
                int serverLicExists = 0;
                int licExists = 0;

                SPServer server = SPServer.Local;
                // The key includes the Guid with hyphens. Only the id inside the decoded license
                // is compared without them.
                if (frm.Properties.ContainsKey("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_Licenses_" + Convert.ToString(server.Id)))
                {
                    licExists = 1;
                    // The dates are read before the check, so that serverED is available for the
                    // fallback comparisons further down.
                    getServerLicenseDates("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_Licenses_" + Convert.ToString(server.Id), out serverSD, out serverED);
                    flag = CheckServerLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_Licenses_" + Convert.ToString(server.Id));
                    serverLicExists = 1;
                }

                // No server license: the decision rests on the farm and site-collection keys.
                if (serverLicExists == 0)
                {
                    SPSite site = SPContext.Current.Site;

                    // Both licenses exist. The one with the later start date is tried first. Dates
                    // that failed to decode count as MinValue, so, for example, a broken site
                    // license makes the farm license go first.
                    if (frm.Properties.ContainsKey("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License") && frm.Properties.ContainsKey("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID)))
                    {
                        licExists = 1;
                        getFarmLicenseDates("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License", out farmSD, out farmED);
                        getSiteCollectionLicenseDates("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID), out siteCollectionSD, out siteCollectionED);

                        // Ties go to the farm license: with equal start dates, it is tried first.
                        if (farmSD >= siteCollectionSD)
                        {
                            flag = CheckFarmLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License");
                            if (flag == false)
                            {
                                flag = CheckSiteCollectionLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID));
                            }

                            if (flag == false)
                            {
                                // Both failed, so the license with the later end date is checked
                                // again, the farm license winning ties. If that check reaches a
                                // branch that writes the UI, its banner replaces the earlier one.
                                if (farmED >= siteCollectionED) flag = CheckFarmLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License"); else flag = CheckSiteCollectionLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID));
                            }
                        }
                        else
                        {
                            // The site-collection license started later, so it is tried before the
                            // farm license.
                            flag = CheckSiteCollectionLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID));
                            if (flag == false)
                            {
                                flag = CheckFarmLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License");
                            }

                            if (flag == false)
                            {
                                // Same tie-break as the branch above: the later end date decides
                                // which failing license leaves its message on the page.
                                if (farmED >= siteCollectionED) flag = CheckFarmLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License"); else flag = CheckSiteCollectionLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID));
                            }
                        }
                    }
                    else if (frm.Properties.ContainsKey("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License"))
                    {
                        // Only the farm license exists.
                        licExists = 1;
                        flag = CheckFarmLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License");
                    }
                    else if (frm.Properties.ContainsKey("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID)))
                    {
                        // Only the site-collection license exists.
                        licExists = 1;
                        flag = CheckSiteCollectionLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID));
                    }
                }
                else if (serverLicExists == 1 && flag == false)
                {
                    // Set to 1 only when a site-collection license was actually checked. It
                    // decides whether that license's end date joins the final comparison.
                    int scexists = 0;

                    // The server license failed, so the farm and site-collection licenses get a
                    // chance before the server license is shown again.
                    SPSite site = SPContext.Current.Site;

                    if (frm.Properties.ContainsKey("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License"))
                    {
                        licExists = 1;
                        getFarmLicenseDates("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License", out farmSD, out farmED);
                        // The farm license is tried first. The site-collection license is tried
                        // only when this check fails.
                        flag = CheckFarmLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License");

                        if (flag == false)
                        {
                            if (frm.Properties.ContainsKey("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID)))
                            {
                                licExists = 1;
                                scexists = 1;
                                getSiteCollectionLicenseDates("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID), out siteCollectionSD, out siteCollectionED);
                                flag = CheckSiteCollectionLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID));
                            }
                        }

                        if (flag == false && scexists == 1)
                        {
                            // All three failed. The license with the latest end date is rechecked,
                            // ties going first to the server and then to the farm. For example,
                            // server end = MinValue, farm end in March and site end in June picks
                            // the site-collection license.
                            if (serverED >= farmED && serverED >= siteCollectionED) flag = CheckServerLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_Licenses_" + Convert.ToString(server.Id)); else if (farmED >= siteCollectionED) flag = CheckFarmLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License"); else flag = CheckSiteCollectionLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID));
                        }
                        else if (flag == false && scexists == 0)
                        {
                            // No site-collection key: only server and farm end dates are compared,
                            // and the server license wins ties.
                            if (serverED >= farmED) flag = CheckServerLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_Licenses_" + Convert.ToString(server.Id)); else flag = CheckFarmLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License");
                        }
                    }
                    else if (frm.Properties.ContainsKey("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID)))
                    {
                        // No farm key: the site-collection license is tried right after the failed
                        // server license.
                        getSiteCollectionLicenseDates("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID), out siteCollectionSD, out siteCollectionED);
                        flag = CheckSiteCollectionLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID));

                        if (flag == false)
                        {
                            // Ties go to the server license. licExists is already 1 from the
                            // server branch, so the trial check below is skipped.
                            if (serverED >= siteCollectionED) flag = CheckServerLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_Licenses_" + Convert.ToString(server.Id)); else flag = CheckSiteCollectionLicense("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_License_" + Convert.ToString(site.ID));
                        }
                    }
                }
                // Reached with licExists = 0 only when none of the three keys exists. A present
                // but failing license never falls back to the trial.
                if (licExists == 0)
                {
                    flag = CheckTrialLicense();
                }
            }
        }
    }
}
