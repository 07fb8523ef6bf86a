/*
 * Checks that activating the feature records a trial start date in the farm's property bag, and
 * that a second activation leaves it as it was. The test points the process's farm file setting at
 * an empty temporary farm and runs the receiver twice. It reads the property back through a new
 * SPFarm.Local each time, then restores the setting so the site tests keep their farm file.
 */
using System;
using System.IO;
using System.Threading;
using Jaldevex.FontsizeChange.Features.FontsizeChange;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

// The site tests and this one share the farm file setting of the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jaldevex.FontsizeChange.Tests
{
    public class FontsizeChangeEventReceiverTests
    {
        [Fact]
        public void ActivationStoresTheTrialDateOnceAndAReactivationKeepsIt()
        {
            string farmFile = Path.GetTempFileName();
            string siteFarmFile = Environment.GetEnvironmentVariable("SHAREPOINT_FARM_FILE");
            File.WriteAllText(farmFile, "<farm id='4d728ebe-90ad-4e2b-ab02-dd8838faceaa' />");
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM_FILE", farmFile);
            try
            {
                new FontsizeChangeEventReceiver().FeatureActivated(new SPFeatureReceiverProperties());
                // SPFarm.Local reloads the file on each read, so this value comes from the saved
                // file and not from the receiver's own instance.
                object firstDate = SPFarm.Local.Properties[SiteTests.DateKey];
                Assert.InRange(Convert.ToDateTime(firstDate), DateTime.Now.AddMinutes(-1), DateTime.Now);

                // Waiting over a second means a date written again would differ from the first
                // one, so the equality below shows that the first date was kept.
                Thread.Sleep(1100);
                new FontsizeChangeEventReceiver().FeatureActivated(new SPFeatureReceiverProperties());
                Assert.Equal(firstDate, SPFarm.Local.Properties[SiteTests.DateKey]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SHAREPOINT_FARM_FILE", siteFarmFile);
                File.Delete(farmFile);
            }
        }
    }
}
