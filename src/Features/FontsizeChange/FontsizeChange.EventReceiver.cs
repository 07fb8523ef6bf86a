/*
 * When the feature is activated, this stores the current local time as text in the farm property
 * bag under a fixed key. It only does so if the key is absent, so later activations keep the first
 * value.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace Jaldevex.FontsizeChange.Features.FontsizeChange
{
    [Guid("fb637d3e-91f8-4e3a-b0fa-7fb1f558158b")]
    public class FontsizeChangeEventReceiver : SPFeatureReceiver
    {
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            try
            {
                // Runs under elevated privileges to write farm-level properties; the empty catch
                // hides any failure.
                SPSecurity.RunWithElevatedPrivileges(delegate ()
                {
                    var farm = SPFarm.Local;
                    if (!farm.Properties.ContainsKey("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_Date"))
                    {
                        farm.Properties.Add("Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_Date", Convert.ToString(DateTime.Now));
                        // Update saves the added property to the farm; without it the change stays
                        // in memory only.
                        farm.Update();
                    }
                });
            }
            catch (Exception)
            {
            }
        }

    }
}
