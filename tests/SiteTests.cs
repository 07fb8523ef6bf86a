/*
 * Drives the running example page over HTTP to check how the font-size web part reacts to the
 * farm's licence state. Each test rewrites the farm property bag through PageWith, then downloads
 * the page and inspects the rendered tags: the lblLicenseCheck value, the button images and their
 * onclick scripts, and the status message linked to the licence page. A server must already be
 * serving on PORT from the same farm file that these tests edit.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace Jaldevex.FontsizeChange.Tests
{
    /// <summary>
    /// The example page as tests/run.sh serves it, on PORT with the farm file SHAREPOINT_FARM_FILE.
    /// </summary>
    public class SiteTests
    {
        /// <summary>
        /// This is the farm property that holds the trial start date; the receiver test reads the
        /// same key.
        /// </summary>
        public const string DateKey = "Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_Date";
        /// <summary>
        /// Built from the farm file when the class loads, so SHAREPOINT_FARM_FILE must be set
        /// before the first test here runs. The page's licence links must match this URL exactly.
        /// </summary>
        private static readonly string LicensePage = (string)XElement.Load(Environment.GetEnvironmentVariable("SHAREPOINT_FARM_FILE")).Attribute("centralAdministrationUrl")
            + "/_admin/Jaldevex.FontsizeChangePL/ProductLicense.aspx?fid=aea92c5f-c0a7-40b6-b4b0-dcac961d9a65";

        [Fact]
        public void ATrialStartedTodayEnablesTheButtonsAndLinksItsDaysLeft()
        {
            string page = PageWith("", DateKey, Convert.ToString(DateTime.Now));

            Assert.Contains("value=\"0\"", Tag(page, "lblLicenseCheck"));
            Assert.Contains("font_size_small.gif\"", Tag(page, "smallimage"));
            Assert.Contains("onclick=\"javascript:decreaseFontSize();return false;\"", Tag(page, "smallimage"));
            Assert.Contains("onclick=\"javascript:normalSize();return false;\"", Tag(page, "mediumimage"));
            Assert.Contains("onclick=\"javascript:increaseFontSize();return false;\"", Tag(page, "largeimage"));
            AssertLinkedMessage(page, "Your trial license for the product will expire in 30 day(s).");
        }

        [Theory]
        [InlineData(-31, "Your trial license for the product has expired.")]
        [InlineData(2, "Invalid Trial License.")]
        [InlineData(null, null)]
        public void AnExpiredFutureOrMissingTrialBlocksTheButtons(int? startInDays, string message)
        {
            // A null start leaves the bag empty. A start of -31 makes the trial 31 days old,
            // against the 30 days a new one shows, and 2 puts the start in the future.
            string page = startInDays == null ? PageWith("") : PageWith("", DateKey, Convert.ToString(DateTime.Now.AddDays(startInDays.Value)));

            AssertBlocked(page);
            if (message == null)
                Assert.DoesNotContain("s4-statusbarcontainer", page);
            else
                AssertLinkedMessage(page, message);
        }

        [Fact]
        public void AServerLicenceThatDoesNotDecodeBlocksTheButtonsWithoutFallingBackToTheTrial()
        {
            string serverKey = "Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_Licenses_" + SPServer.Local.Id;
            // Each all-zero block decrypts to 0, and every one of its bytes is dropped as a
            // leading zero, so this licence decodes to nothing. A current trial date is set as
            // well, so the missing "trial" wording shows that the trial is not used instead.
            string page = PageWith("", DateKey, Convert.ToString(DateTime.Now), serverKey, Convert.ToBase64String(new byte[300]));

            AssertBlocked(page);
            Assert.DoesNotContain("trial", page);
        }

        [Fact]
        public void EditModeShowsTheLicenceManagementPaneBeforeTheStandardPane()
        {
            string page = PageWith("?ToolPaneView=2", DateKey, Convert.ToString(DateTime.Now));

            // The licence pane must render ahead of the Appearance pane that WebPartToolPart adds.
            Assert.Matches("<h3>License Management</h3><a href='" + Regex.Escape(LicensePage) + "' target='_blank'>[^<]*</a><br /><br /><h3>Appearance</h3>", page);
        }

        /// <summary>Sets the farm's property bag to the given keys and values, and returns the page.</summary>
        private static string PageWith(string query, params string[] properties)
        {
            // SPFarm.Local reads the file afresh, and Update writes back only what the bag holds.
            // Clearing the bag first drops any keys left by an earlier test.
            SPFarm farm = SPFarm.Local;
            farm.Properties.Clear();
            // The properties must come as key, value pairs.
            for (int i = 0; i < properties.Length; i += 2)
                farm.Properties[properties[i]] = properties[i + 1];
            farm.Update();
            using (var client = new WebClient())
                return client.DownloadString("http://127.0.0.1:" + Environment.GetEnvironmentVariable("PORT") + "/" + query);
        }

        private static string Tag(string page, string id)
        {
            // Takes the first tag whose id ends in an underscore and the name, since ASP.NET
            // prefixes control ids with their containers' ids. If no tag matches, the result is an
            // empty string, which fails the Contains checks.
            return Regex.Match(page, "<[^>]* id=\"[^\"]*_" + id + "\"[^>]*>").Value;
        }

        private static void AssertLinkedMessage(string page, string message)
        {
            // The message must be the whole text of a link to the licence page that opens in a new
            // window.
            Assert.Matches("<a href='" + Regex.Escape(LicensePage) + "' target='_blank' ?>" + Regex.Escape(message) + "</a>", page);
        }

        private static void AssertBlocked(string page)
        {
            // A blocked page sets the check to 1, where an enabled page has 0. It also shows each
            // button's disabled image with no script attached.
            Assert.Contains("value=\"1\"", Tag(page, "lblLicenseCheck"));
            foreach (string size in new[] { "small", "medium", "large" })
            {
                Assert.Contains("font_size_" + size + "_disabled.gif\"", Tag(page, size + "image"));
                Assert.DoesNotContain("javascript:", Tag(page, size + "image"));
            }
        }
    }
}
