/*
 * Shared base for the printer tests. Each test instance gets a fresh folder under the temp path
 * and writes its printer setup into HKCU. The helpers read back the "name,winspool,port" default
 * string and the "winspool,port" port strings in the same form they were written. AssertRestored
 * expects exactly what the constructor wrote, so a test that changes a port itself must check
 * values directly.
 */
using System;
using System.Drawing;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace CreatePS.Tests
{
    /// <summary>
    /// Puts the printers in a known state before each test: OtherPrinter is the default, and
    /// each of the setup's queues has a port. The registry keys are those the System.Management
    /// stand-in keeps.
    /// </summary>
    public class PrinterTest
    {
        /// <summary>
        /// Name of the printer under test, which starts on port LPT1:.
        /// </summary>
        public const string Device = "PSPrinter";
        /// <summary>
        /// Name of the printer that is the default at the start of each test, on LPT2:.
        /// </summary>
        public const string Other = "OtherPrinter";
        /// <summary>
        /// Common prefix; "Windows" is appended for the default device and "Devices" for the ports.
        /// </summary>
        protected const string Key = @"Software\Microsoft\Windows NT\CurrentVersion\";
        /// <summary>
        /// Per-instance folder whose GUID in "N" form has no dashes; it is created here and not
        /// deleted afterwards.
        /// </summary>
        protected readonly string Dir;

        public PrinterTest()
        {
            // Earlier PrinterSettings restore the default from their finalizers: let them run now.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // A new GUID folder for each test instance keeps files like "port.ps" from clashing
            // between tests.
            Dir = Path.Combine(Path.GetTempPath(), "createps-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            SetPort(Device, "LPT1:");
            SetPort(Other, "LPT2:");
            using (RegistryKey oKey = Registry.CurrentUser.CreateSubKey(Key + "Windows"))
                oKey.SetValue("Device", Other + ",winspool,LPT2:");
        }

        /// <summary>
        /// Writes the printer's entry under Devices as "winspool," plus the port, overwriting any
        /// earlier port.
        /// </summary>
        protected static void SetPort(string sPrinter, string sPort)
        {
            using (RegistryKey oKey = Registry.CurrentUser.CreateSubKey(Key + "Devices"))
                oKey.SetValue(sPrinter, "winspool," + sPort);
        }

        /// <summary>
        /// The key always exists because the constructor creates it before any test runs.
        /// </summary>
        protected static string DefaultPrinter()
        {
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(Key + "Windows"))
                return (string)oKey.GetValue("Device");
        }

        protected static string PortOf(string sPrinter)
        {
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(Key + "Devices"))
                return (string)oKey.GetValue(sPrinter);
        }

        /// <summary>
        /// Passes only if the default is OtherPrinter on LPT2: and PSPrinter is back on LPT1:, the
        /// state the constructor wrote.
        /// </summary>
        protected void AssertRestored()
        {
            Assert.Equal(Other + ",winspool,LPT2:", DefaultPrinter());
            Assert.Equal("winspool,LPT1:", PortOf(Device));
        }

        /// <summary>
        /// Draws a 20 by 10 red rectangle at (5,5) on a 40 by 30 bitmap, so the file is a real PNG,
        /// unlike the text written to "bad.png".
        /// </summary>
        protected string Png()
        {
            string sFile = Path.Combine(Dir, "picture.png");
            using (Bitmap oBitmap = new Bitmap(40, 30))
            {
                using (Graphics oGraphics = Graphics.FromImage(oBitmap))
                    oGraphics.FillRectangle(Brushes.Red, 5, 5, 20, 10);
                oBitmap.Save(sFile, System.Drawing.Imaging.ImageFormat.Png);
            }
            return sFile;
        }

        protected static void AssertPostScript(string sFile)
        {
            Assert.True(File.Exists(sFile), sFile);
            // Only the "%!PS" header is checked, not the rest of the content.
            Assert.StartsWith("%!PS", File.ReadAllText(sFile));
        }

        /// <summary>
        /// Overwrites any file with the same name in this test's folder and returns its full path.
        /// </summary>
        protected string Write(string sName, string sText)
        {
            string sFile = Path.Combine(Dir, sName);
            File.WriteAllText(sFile, sText);
            return sFile;
        }
    }
}
