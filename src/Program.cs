/*
 * Runs the RW5 converter form's message loop on an STA thread until the form closes.
 */
using System;
using System.Windows.Forms;

namespace Apps.GNSSKonverter
{
    static class Program
    {
        /// <summary>
        /// Ulazna točka aplikacije.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new CarlsonRW5());
        }
    }
}
