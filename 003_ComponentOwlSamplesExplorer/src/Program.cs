/*
 * Turns on visual styles, then runs MainForm's message loop on the STA main thread.
 */
using System;
using System.Windows.Forms;

namespace ComponentOwl.SamplesExplorer {
    internal static class Program {
        [STAThread]
        private static void Main() {
            Application.EnableVisualStyles();
            Application.Run( new MainForm() );
        }
    }
}
