/*
 * Entry point that runs a QuadeRaLibraryTestingTool form on the single-threaded apartment thread
 * until that form closes.
 */
using System;
using System.Windows.Forms;

namespace QuadeRaLibTestingTool
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new QuadeRaLibraryTestingTool());
        }
    }
}
