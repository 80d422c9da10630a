using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace VelviLor.Tests
{
    // Runs the program's own Main, as the program starts, against the licensing stand-in.
    public class ProgramTests
    {
        static int Run(String input, out String output, params String[] args)
        {
            StringWriter writer = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(writer);
            int code = (int)Assembly.Load("VelviLor").EntryPoint.Invoke(null, new object[] { args });
            output = writer.ToString();
            return code;
        }

        static int Attempts(String output)
        {
            return Regex.Matches(output, "Creating Focus30 license for unit").Count;
        }

        [Fact]
        public void FewerThanTwoArgumentsPrintsUsage()
        {
            Assert.Equal(1, Run("", out String output, "unit-1"));
            Assert.Contains("Usage: VelviLor <device guid/sn> <file path and name of license file>", output);
        }

        [Fact]
        public void UnlicensedUnitThatCannotBeLicensedWritesNoFile()
        {
            String path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic");

            Assert.Equal(2, Run("n\n", out String output, "unit-1", path));

            Assert.Contains("unit-1" + Environment.NewLine + path, output);
            Assert.Contains("Unit is not yet licensed.", output);
            Assert.Equal(2, Attempts(output));
            Assert.Contains("Failed creating license:", output);
            Assert.Contains("refused part number 'TPSDK - SP FastSurvey v1.0 : Full' for unit 'unit-1'", output);
            Assert.DoesNotContain("Fetching new", output);
            Assert.False(File.Exists(path));
        }

        [Theory]
        [InlineData("Y\nn\n", 3)]
        [InlineData("y\ny\n", 4)]
        [InlineData("\n", 2)]
        [InlineData("", 2)]
        [InlineData("9\n", 2)]
        public void PromptRetriesOnlyOnY(String input, int attempts)
        {
            Assert.Equal(2, Run(input, out String output, "unit-1", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic")));
            Assert.Equal(attempts, Attempts(output));
        }
    }
}
