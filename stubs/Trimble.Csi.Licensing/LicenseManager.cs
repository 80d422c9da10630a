// Stand-in for the licensing library and its licence server, which no registry serves.
// It holds only the members that VelviLor calls. Its licence server always refuses: every unit
// is reported UNLICENSED and no licence is ever created.
using System;

namespace Trimble.Csi.Licensing
{
    public class ProductLicenseParams
    {
        public String PartNumber { get; set; }
        public String UserName { get; set; }
        public String Password { get; set; }
    }

    public static class LicenseManager
    {
        public static String FetchLicenseOnline(String deviceId)
        {
            return "Unit: " + deviceId + Environment.NewLine + "UNLICENSED" + Environment.NewLine;
        }

        public static void AddProductLicense(ProductLicenseParams plp, String deviceId)
        {
            throw new InvalidOperationException("Adding the product license failed.",
                new Exception("The license server refused part number '" + plp.PartNumber + "' for unit '" + deviceId + "'."));
        }
    }
}
