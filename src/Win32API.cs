/*
 * Exposes the Win32 GetShortPathName function from kernel32 so managed code can call it.
 */
using System.Text;
using System.Runtime.InteropServices;
namespace  CreatePS
{
    #region Win32 API Class

    public class Win32API
    {

        /// <summary>
        /// Writes the short form of the path into lpszShortPath; cchBuffer must give that buffer's
        /// capacity in characters.
        /// </summary>
        [DllImport ("kernel32.Dll")]
        public static extern uint  GetShortPathName(string  lpszLongPath, StringBuilder lpszShortPath, uint  cchBuffer);

    }
    #endregion

}
