/*
 * Runs one conversion from the command line: with exactly four arguments it calls
 * CreateFile.ConvertFile, prints the result code, then the output path on result 1 or the error
 * text otherwise, and exits 0 only on success.
 */
using System;
using CreatePS;

namespace CreatePS.Example
{
    /// <summary>
    /// Converts one file to PostScript: Example INPUT PRINTER PORTFILE OUTPUT
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("usage: Example.exe INPUT PRINTER PORTFILE OUTPUT");
                return 2;
            }
            string sOutput = args[3];
            string sErr = string.Empty;
            int iRet = new CreateFile().ConvertFile(args[0], args[1], args[2], ref sOutput, ref sErr);
            Console.WriteLine("result " + iRet);
            Console.WriteLine(iRet == 1 ? sOutput : sErr);
            return iRet == 1 ? 0 : 1;
        }
    }
}
