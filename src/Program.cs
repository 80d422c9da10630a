using System;
using System.Linq;
using System.IO;

using Trimble.Csi.Licensing;

namespace VelviLor
{
    class Program
    {
        static int Main(string[] args)
        {

            String license = "";

            Boolean getInfo = true;
            Boolean unitLicensed = false;
            Boolean installedLicense = false;

            if (args.Length < 2)
            {
                Console.WriteLine("Usage: VelviLor <device guid/sn> <file path and name of license file>");
                return 1;
            }

            Console.WriteLine(args[0]);
            Console.WriteLine(args[1]);

            //try 1: fetch license
            int ctr = 0;
            // The first failure retries without asking. From the second failure on, the user is
            // asked after each one. The loop ends on success, or once the user declines and
            // getInfo turns false while ctr is already at least 2.
            while (getInfo || ctr < 2)
            {
                try
                {
                    ctr++;
                    Console.WriteLine("Checking for Focus30 license online...");
                    license = LicenseManager.FetchLicenseOnline(args[0]);
                    // The unit counts as licensed only if the returned text names this product and
                    // nowhere says UNLICENSED. A license for other products alone still leads to
                    // creating one.
                    if (license.Contains("UNLICENSED") || !license.Contains("TPSDK - SP FastSurvey v1.0"))
                    {
                        Console.WriteLine("Unit is not yet licensed.");
                        unitLicensed = false;

                    }
                    else
                    {
                        Console.WriteLine("Unit has a license.");
                        unitLicensed = true;
                    }
                }
                catch (Exception ex)
                {
                    // Only the second and later failures prompt the user. The first one falls
                    // through to continue and retries at once.
                    if (ctr >= 2) // try 2 times
                    {
                        Console.WriteLine("Failed fetching license:");
                        Console.WriteLine(ex.InnerException.Message);
                        Console.WriteLine("Type 'Y' and press enter to retry. Anything else to exit.");
                        String y = Console.ReadLine();
                        // Bitwise OR with 32 sets the lowercase bit, so both 'Y' and 'y' count as
                        // a request to retry.
                        if (String.IsNullOrEmpty(y) || (y[0] | 32) != 'y')
                        {
                            getInfo = false; // exit
                        }
                    }
                    // Skips the break below, so the loop condition decides whether to try again.
                    continue;
                }
                break;
            }

            // Runs both when the unit has no license for this product and when every fetch attempt
            // failed and the user gave up.
            if (!unitLicensed)// try 2: add license to unit
            {
                ProductLicenseParams plp = new ProductLicenseParams();
                plp.PartNumber = "TPSDK - SP FastSurvey v1.0 : Full";
                plp.UserName = "license.account@mail.example";
                plp.Password = "<PASSWORD>";

                ctr = 0;
                getInfo = true;
                // Same retry rules as the first loop: one silent retry, then ask the user after
                // each failure.
                while (getInfo || ctr < 2)
                {
                    try
                    {
                        ctr++;
                        Console.WriteLine("Creating Focus30 license for unit");
                        LicenseManager.AddProductLicense(plp, args[0]); //create license for unit
                        installedLicense = true;
                    }
                    catch (Exception ex)
                    {
                        if (ctr >= 2) // try 2 times
                        {
                            Console.WriteLine("Failed creating license:");
                            Console.WriteLine(ex.InnerException.Message);
                            Console.WriteLine("Type 'Y' and press enter to retry. Anything else to exit.");
                            String y = Console.ReadLine();
                            if (String.IsNullOrEmpty(y) || (y[0] | 32) != 'y')
                            {
                                getInfo = false; // exit
                            }
                        }
                        continue;
                    }
                    break;
                }

                ctr = 0;
                getInfo = true;
                // The license is fetched again only after creation succeeded, so the file receives
                // the newly created license text.
                if (installedLicense) // try 3: get license
                {

                    while (getInfo || ctr < 2)
                    {
                        try
                        {
                            ctr++;
                            Console.WriteLine("Fetching new Focus30 license for unit...");
                            license = LicenseManager.FetchLicenseOnline(args[0]);
                        }
                        catch (Exception ex)
                        {
                            if (ctr >= 2) // try 2 times
                            {
                                Console.WriteLine("Failed fetching license:");
                                Console.WriteLine(ex.InnerException.Message);
                                Console.WriteLine("Type 'Y' and press enter to retry. Anything else to exit.");

                                String y = Console.ReadLine();
                                if (String.IsNullOrEmpty(y) || (y[0] | 32) != 'y')
                                {
                                    getInfo = false; // exit
                                }
                            }
                            continue;
                        }
                        break;
                    }
                }
            }

            // Writes whatever text is held in license. Exit code 0 means it was written, 2 means
            // no license was obtained or writing failed, and 1 is a usage error.
            if (unitLicensed || installedLicense)
            {
                try
                {
                    // CreateText overwrites an existing file at this path.
                    using (StreamWriter outputFile = File.CreateText(args[1]))
                    {
                        outputFile.Write(license);
                        outputFile.Close();
                    }
                    return 0;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed installing license.");
                    Console.WriteLine(ex.Message);
                }
            }

            return 2;
        }
    }
}
