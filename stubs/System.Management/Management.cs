// Stand-in for WMI's System.Management, which Mono does not implement: only the members that
// CreatePS's PrinterSettings calls, answering its win32_printer queries and object paths.
// A win32_printer row is a CUPS queue (the printers System.Drawing.Printing sees). The default
// printer and each printer's port are kept where Windows keeps them, under
// HKCU\Software\Microsoft\Windows NT\CurrentVersion: value "Device" of key "Windows"
// ("NAME,winspool,PORT") and value NAME of key "Devices" ("winspool,PORT").
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace System.Management
{
    /// <summary>
    /// The printers as WMI's win32_printer shows them, read from CUPS and the registry.
    /// </summary>
    internal static class Win32Printers
    {
        private const string C_KEY = @"Software\Microsoft\Windows NT\CurrentVersion\";

        public static List<string> Names()
        {
            List<string> loNames = new List<string>();
            foreach (string sName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                loNames.Add(sName);
            return loNames;
        }

        /// <summary>
        /// The "Device" value names the default printer; without one, the CUPS default is.
        /// </summary>
        public static string DefaultName()
        {
            string sDevice = Read("Windows", "Device");
            if (sDevice != null)
                return sDevice.Split(',')[0];
            return new System.Drawing.Printing.PrinterSettings().PrinterName;
        }

        public static string Port(string sName)
        {
            string sDevice = Read("Devices", sName);
            if (sDevice == null || sDevice.IndexOf(',') < 0)
                return string.Empty;
            return sDevice.Substring(sDevice.IndexOf(',') + 1);
        }

        public static void SetDefault(string sName)
        {
            Write("Windows", "Device", sName + ",winspool," + Port(sName));
        }

        public static void SetPort(string sName, string sPort)
        {
            Write("Devices", sName, "winspool," + sPort);
            if (DefaultName() == sName)
                SetDefault(sName);
        }

        private static string Read(string sKey, string sValue)
        {
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(C_KEY + sKey))
                return oKey == null ? null : oKey.GetValue(sValue) as string;
        }

        private static void Write(string sKey, string sValue, string sData)
        {
            using (RegistryKey oKey = Registry.CurrentUser.CreateSubKey(C_KEY + sKey))
                oKey.SetValue(sValue, sData);
        }

        /// <summary>
        /// The value of DeviceId = '...' in a query or an object path, with WQL's escaping undone.
        /// </summary>
        public static string DeviceId(string sText)
        {
            Match oMatch = Regex.Match(sText, @"DeviceId\s*=\s*'((?:[^'\\]|\\.)*)'", RegexOptions.IgnoreCase);
            return oMatch.Success ? Regex.Replace(oMatch.Groups[1].Value, @"\\(.)", "$1") : null;
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string msQuery;

        public ManagementObjectSearcher(string queryString)
        {
            msQuery = queryString;
        }

        public ManagementObjectCollection Get()
        {
            if (!Regex.IsMatch(msQuery, @"^\s*SELECT\s+\*\s+FROM\s+win32_printer\b", RegexOptions.IgnoreCase))
                throw new ManagementException("Invalid class ");
            string sDeviceId = Win32Printers.DeviceId(msQuery);
            bool bDefault = Regex.IsMatch(msQuery, @"\bDefault\s*=\s*True\b", RegexOptions.IgnoreCase);
            string sDefault = Win32Printers.DefaultName();
            List<ManagementObject> loRows = new List<ManagementObject>();
            foreach (string sName in Win32Printers.Names())
            {
                if ((sDeviceId == null || sDeviceId == sName) && (!bDefault || sDefault == sName))
                    loRows.Add(new ManagementObject(sName, true));
            }
            return new ManagementObjectCollection(loRows);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> moRows;

        internal ManagementObjectCollection(List<ManagementObject> voRows)
        {
            moRows = voRows;
        }

        public int Count
        {
            get { return moRows.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return moRows.GetEnumerator();
        }
    }

    public class ManagementBaseObject
    {
        private readonly PropertyDataCollection moProperties = new PropertyDataCollection();

        public PropertyDataCollection Properties
        {
            get { return moProperties; }
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> moItems = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData oData;
                if (!moItems.TryGetValue(propertyName, out oData))
                    throw new ManagementException("Not found ");
                return oData;
            }
        }

        internal void Set(string sName, object oValue)
        {
            moItems[sName] = new PropertyData { Value = oValue };
        }
    }

    public class PropertyData
    {
        public object Value { get; set; }
    }

    /// <summary>
    /// A win32_printer instance named by its object path. A printer that is not a CUPS queue
    /// fails when it is used, as WMI's "Not found" does.
    /// </summary>
    public class ManagementObject : ManagementBaseObject, IDisposable
    {
        private readonly string msName;
        private bool mbLoaded;

        public ManagementObject(string path)
            : this(Win32Printers.DeviceId(path), true)
        {
        }

        internal ManagementObject(string sName, bool bByName)
        {
            msName = sName;
        }

        private void Load()
        {
            if (mbLoaded)
                return;
            if (msName == null || !Win32Printers.Names().Contains(msName))
                throw new ManagementException("Not found ");
            base.Properties.Set("Name", msName);
            base.Properties.Set("DeviceId", msName);
            base.Properties.Set("PortName", Win32Printers.Port(msName));
            base.Properties.Set("Default", Win32Printers.DefaultName() == msName);
            mbLoaded = true;
        }

        public new PropertyDataCollection Properties
        {
            get
            {
                Load();
                return base.Properties;
            }
        }

        public void SetPropertyValue(string propertyName, object propertyValue)
        {
            Properties[propertyName].Value = propertyValue;
        }

        /// <summary>
        /// Writes the port back; the other properties are read-only.
        /// </summary>
        public void Put()
        {
            Win32Printers.SetPort(msName, Convert.ToString(Properties["PortName"].Value));
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            Load();
            if (methodName != "SetDefaultPrinter")
                throw new ManagementException("Method not found ");
            Win32Printers.SetDefault(msName);
            ManagementBaseObject oOut = new ManagementBaseObject();
            oOut.Properties.Set("ReturnValue", 0u);
            return oOut;
        }

        public void Dispose()
        {
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }
}
