/*
 * A background STA thread, started by the static constructor, runs each action handed to Run, with
 * two auto-reset events passing the work over and the result back. Run blocks its caller until the
 * action and one round of DoEvents finish, then rethrows any exception with its original stack
 * trace.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentOwl.Tests
{
    // WinForms under Mono wants one thread for all its windows, so every test body runs on this one
    internal static class UiThread
    {
        private static readonly AutoResetEvent workReady = new AutoResetEvent(false);
        private static readonly AutoResetEvent workDone = new AutoResetEvent(false);
        private static Action work;
        private static Exception failure;

        static UiThread()
        {
            Thread thread = new Thread(Loop);
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action action)
        {
            // The lock keeps concurrent callers from overwriting work and failure before their own
            // result has been read.
            lock (workReady)
            {
                work = action;
                workReady.Set();
                workDone.WaitOne();

                if (failure != null)
                {
                    ExceptionDispatchInfo.Capture(failure).Throw();
                }
            }
        }

        // shows the control on a form and lets it handle its messages
        public static Form Show(Control control, int width = 400, int height = 300)
        {
            Form form = new Form();
            // A manual start position with a fixed location puts the form at 50,50 instead of
            // wherever the platform would choose.
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new System.Drawing.Point(50, 50);
            form.ClientSize = new System.Drawing.Size(width, height);
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();

            return form;
        }

        private static void Loop()
        {
            while (true)
            {
                workReady.WaitOne();
                // Reset for each action so that an earlier failure is not reported again.
                failure = null;

                try
                {
                    work();
                }
                catch (Exception exception)
                {
                    failure = exception;
                }

                // Runs even after a failure, before the caller is released.
                Application.DoEvents();
                workDone.Set();
            }
        }
    }
}
