using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace JalbeLio.Tests
{
    /// <summary>
    /// Runs the program's own forms in the test process: a working folder of its own (where
    /// Settings/ is kept), reflection on the forms' private members and a message pump.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        protected readonly string WorkFolder = Path.Combine(Path.GetTempPath(), "jalbelio-test-" + Guid.NewGuid().ToString("N"));
        private readonly string previousFolder = Directory.GetCurrentDirectory();

        /// <summary>
        /// Mono's window context posts every continuation to one hidden control, made on the
        /// first thread that needs it; a thread of its own keeps that control's messages running,
        /// as the program's one window thread does under Application.Run.
        /// </summary>
        static FormTest()
        {
            var ready = new System.Threading.ManualResetEventSlim();
            var pump = new System.Threading.Thread(() =>
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            pump.SetApartmentState(System.Threading.ApartmentState.STA);
            pump.Start();
            ready.Wait();
        }

        protected FormTest()
        {
            Directory.CreateDirectory(WorkFolder);
            Directory.SetCurrentDirectory(WorkFolder);
            // Each test gets the window context WinForms installs afresh, not one left on this
            // thread by an earlier test.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
        }

        protected static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        protected static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        protected static void Click(object target, string handler)
        {
            Call(target, handler, target, EventArgs.Empty);
        }

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        protected static bool Pump(Func<bool> until, int ms)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms && !until())
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return until();
        }

        public virtual void Dispose()
        {
            foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                form.Dispose();
            Directory.SetCurrentDirectory(previousFolder);
            try { Directory.Delete(WorkFolder, true); } catch { }
        }
    }
}
