// Test helper: the viewer started as the console host starts it, on a display, with its printed requests.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommonLib.Channels;
using ConsoleHost;
using DllPluginViewMan;
using Stw.Ssm.Core.Runtime.ExtensionManager;

namespace ViewerTests
{
    public sealed class Viewer : IDisposable
    {
        public readonly PluginViewForm Form;
        private readonly StringWriter m_output = new StringWriter();
        private readonly TextWriter m_stdout = Console.Out;

        public Viewer(bool freshRegistry = true)
        {
            if (freshRegistry)
            {
                File.Delete(PluginRegistry.FilePath);
            }
            Console.SetOut(TextWriter.Synchronized(m_output));
            UnitsFile.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "units.txt"), DataCenter.GetInstance());
            Form = Program.Start();
            Form.Show();
            Pump();
        }

        public string[] Requests { get { return m_output.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()).ToArray(); } }

        public T Find<T>(string name) where T : Control
        {
            return (T)Form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Runs the window's messages until the condition holds (or for a moment when there is none).
        /// </summary>
        public static void Pump(Func<bool> until = null, int timeoutMs = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(until == null ? 100 : timeoutMs);
            do
            {
                Application.DoEvents();
                if (until != null && until())
                {
                    return;
                }
                Thread.Sleep(10);
            } while (DateTime.Now < end);
            if (until != null)
            {
                throw new TimeoutException();
            }
        }

        public void Dispose()
        {
            if (!Form.IsDisposed)
            {
                Form.Close();
                Pump();
            }
            Console.SetOut(m_stdout);
        }
    }
}
