/*
 * Tests ConvertToPSDirectMethod by planting values in the registry and reading them back. The
 * constructor records the current user's default "Device" value. Each test writes a ".cpstest"
 * file association or a device string, or both, and Dispose puts the recorded device back and
 * removes the association keys. The tests check that GetProgramPath takes the program out of
 * quoted and unquoted open commands, that SaveandUpdateDefaultPrinter swaps the device, and that
 * ConvertToPDF switches to the PostScript printer only while its window is up. The assembly
 * attribute turns off parallel runs because every test shares these registry values.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CreatePS;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CreatePS.Tests
{
    public class ConvertToPSDirectMethodTests : IDisposable
    {
        /// <summary>
        /// Path under HKCU whose "Device" value holds the default printer string that every test
        /// here reads or writes.
        /// </summary>
        const string WindowsKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows";
        /// <summary>
        /// The device value from before the test, or null when there was none; Dispose restores
        /// from it.
        /// </summary>
        readonly string msOldDevice;

        public ConvertToPSDirectMethodTests()
        {
            // Earlier PrinterSettings restore the default from their finalizers: let them run now.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // This read happens after the finalizers have run, so the saved value is not one that
            // a pending finalizer is about to overwrite.
            using (RegistryKey oKey = Registry.CurrentUser.CreateSubKey(WindowsKey))
                msOldDevice = (string)oKey.GetValue("Device");
        }

        public void Dispose()
        {
            using (RegistryKey oKey = Registry.CurrentUser.CreateSubKey(WindowsKey))
            {
                // A missing value was recorded as null, so it is deleted rather than written back;
                // false stops DeleteValue from throwing when no value exists.
                if (msOldDevice == null) oKey.DeleteValue("Device", false);
                else oKey.SetValue("Device", msOldDevice);
            }
            // The false argument lets cleanup succeed for tests that never called Register.
            Registry.ClassesRoot.DeleteSubKeyTree(".cpstest", false);
            Registry.ClassesRoot.DeleteSubKeyTree("cpstestfile", false);
        }

        /// <summary>
        /// Maps .cpstest to the cpstestfile class and gives that class an open command, which are
        /// the two keys a lookup by extension follows; a second call overwrites the command.
        /// </summary>
        static void Register(string sCommand)
        {
            using (RegistryKey oKey = Registry.ClassesRoot.CreateSubKey(".cpstest"))
                oKey.SetValue("", "cpstestfile");
            using (RegistryKey oKey = Registry.ClassesRoot.CreateSubKey(@"cpstestfile\shell\open\command"))
                oKey.SetValue("", sCommand);
        }

        static void SetDevice(string sDevice)
        {
            using (RegistryKey oKey = Registry.CurrentUser.CreateSubKey(WindowsKey))
                oKey.SetValue("Device", sDevice);
        }

        /// <summary>
        /// OpenSubKey opens the key read-only; the key always exists here because the constructor
        /// and SetDevice create it.
        /// </summary>
        static string Device()
        {
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(WindowsKey))
                return (string)oKey.GetValue("Device");
        }

        [Fact]
        public void GetProgramPath_ReadsBothCommandFormsAndEmptyForUnknown()
        {
            // Quoted form: the program is expected without its quotes, and the "%1" argument is
            // dropped.
            Register("\"/opt/app/viewer\" \"%1\"");
            Assert.Equal("/opt/app/viewer", ConvertToPSDirectMethod.GetProgramPath(".cpstest"));
            // Unquoted form: the program is expected to be the text before the first space, here
            // "viewer".
            Register("viewer %1");
            Assert.Equal("viewer", ConvertToPSDirectMethod.GetProgramPath(".cpstest"));
            // An unregistered extension must give an empty string, not null.
            Assert.Equal("", ConvertToPSDirectMethod.GetProgramPath(".nosuchextension"));
        }

        [Fact]
        public void SaveandUpdateDefaultPrinter_ReturnsOldAndWritesNew()
        {
            SetDevice("Old,winspool,LPT1:");
            // The whole old string is returned, ",winspool,LPT1:" included, even though only the
            // bare name "New" is written.
            Assert.Equal("Old,winspool,LPT1:", ConvertToPSDirectMethod.SaveandUpdateDefaultPrinter("New"));
            Assert.Equal("New", Device());
        }

        [Fact]
        public void ConvertToPDF_PrintsThroughPostScriptPrinterAndRestores()
        {
            Register("viewer %1");
            SetDevice("Old");
            string sFile = Path.Combine(Path.GetTempPath(), "convert.cpstest");
            File.WriteAllText(sFile, "text");
            string sShown = null, sDeviceWhileShown = null;
            // A Forms timer ticks through the message loop, so it fires only while ConvertToPDF
            // shows a window that pumps messages; the handler records that window's type and the
            // device at that moment, then closes the window so the call can return.
            Timer oTimer = new Timer { Interval = 300 };
            oTimer.Tick += (s, e) =>
            {
                // Only the first open form is taken; Stop and break keep a later tick from
                // recording or closing another.
                foreach (Form oForm in Application.OpenForms)
                {
                    sShown = oForm.GetType().Name;
                    sDeviceWhileShown = Device();
                    oTimer.Stop();
                    oForm.Close();
                    break;
                }
            };
            oTimer.Start();
            ConvertToPSDirectMethod.ConvertToPDF(sFile, "out.pdf");
            // Stopped again in case no form ever appeared, so the timer cannot tick into a later
            // test.
            oTimer.Stop();
            Assert.Contains("MessageBox", sShown);
            // The PostScript printer must be the default while the window is shown, and "Old" must
            // be back once the call returns.
            Assert.Equal("Generic PostScript Printer", sDeviceWhileShown);
            Assert.Equal("Old", Device());
        }

        [Theory]
        [InlineData("a.EXE")]
        [InlineData("a.unregistered")]
        public void ConvertToPDF_LeavesRestrictedOrUnregisteredAlone(string sFile)
        {
            Register("viewer %1");
            // .exe is mapped to the test class only when the machine has no .exe key, and bMade
            // records this so that the finally removes only a key this test made.
            bool bMade = Registry.ClassesRoot.OpenSubKey(".exe") == null;
            if (bMade)
                using (RegistryKey oKey = Registry.ClassesRoot.CreateSubKey(".exe")) oKey.SetValue("", "cpstestfile");
            try
            {
                SetDevice("Old");
                ConvertToPSDirectMethod.ConvertToPDF(sFile, "out.pdf");
                // Neither the upper-case restricted extension nor the unregistered one may change
                // the default device.
                Assert.Equal("Old", Device());
            }
            finally
            {
                if (bMade) Registry.ClassesRoot.DeleteSubKeyTree(".exe", false);
            }
        }
    }
}
