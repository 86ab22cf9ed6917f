using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace WMsg
{
    /// <summary>
    /// Answers the library's message codes (M_nnnn) from the catalog Messages.txt, which is
    /// embedded in the assembly.
    /// </summary>
    public static class MsgManager
    {
        private static Dictionary<string, string> moMessages = null;

        /// <summary>
        /// Returns the message of the code, or the code itself when the catalog has no such code.
        /// </summary>
        public static string GetMessage(string code)
        {
            if (moMessages == null)
            {
                Dictionary<string, string> loMessages = new Dictionary<string, string>();
                using (Stream oStream = typeof(MsgManager).Assembly.GetManifestResourceStream("WMsg.Messages.txt"))
                using (StreamReader oReader = new StreamReader(oStream))
                {
                    string sLine;
                    while ((sLine = oReader.ReadLine()) != null)
                    {
                        int iEquals = sLine.IndexOf('=');
                        if (sLine.StartsWith("#") || iEquals < 0)
                            continue;
                        loMessages[sLine.Substring(0, iEquals)] = sLine.Substring(iEquals + 1);
                    }
                }
                moMessages = loMessages;
            }
            string sMessage;
            return moMessages.TryGetValue(code, out sMessage) ? sMessage : code;
        }
    }
}
