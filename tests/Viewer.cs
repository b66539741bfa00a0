// Test helper: the viewer started as the console host starts it, on a display, with its printed requests.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using CommonCustomControlLib;
using CommonLib.Channels;
using CommonModuleLib;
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
            LoadUnits();
            Form = Program.Start();
            Form.Show();
            Wait();
        }

        public string[] Requests { get { return m_output.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()).ToArray(); } }

        /// <summary>
        /// Fills the console's data center from the sample units file, as the host does at its start.
        /// </summary>
        public static void LoadUnits()
        {
            UnitsFile.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "units.txt"), DataCenter.GetInstance());
        }

        public T Find<T>(string name) where T : Control
        {
            return Find<T>(Form, name);
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        public DataListViewEx PluginList { get { return Find<DataListViewEx>("PluginList"); } }

        public TabControl Tabs { get { return Find<TabControl>("PluginTabs"); } }

        public string SamplePluginPath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins", "SamplePlugin.dll"); } }

        /// <summary>
        /// Raises one of a control's input events as the user's mouse would.
        /// </summary>
        public static void Raise(Control control, string method, EventArgs args)
        {
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });
            Wait();
        }

        /// <summary>
        /// In the open sample plug-in: chooses the camera, then clicks the button.
        /// </summary>
        public void Click(string camera, string button)
        {
            ComboBox cameras = Find<ComboBox>("CameraBox");
            cameras.SelectedItem = cameras.Items.Cast<Stw.Ssm.Common.Types.Units.SsmUnit>().Single(unit => unit.Name == camera);
            Find<Button>(button).PerformClick();
            Wait();
        }

        public string Status { get { return Find<Label>("StatusLabel").Text; } }

        public void DoubleClickPlugin()
        {
            Rectangle row = PluginList.GetRowDisplayRectangle(0, false);
            Raise(PluginList, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, row.X + 5, row.Y + 5, 0));
            Raise(PluginList, "OnDoubleClick", EventArgs.Empty);
        }

        /// <summary>
        /// Right-clicks the plug-in's row; returns the context menu it opens, or null.
        /// </summary>
        public ContextMenuStrip RightClickPlugin()
        {
            Rectangle row = PluginList.GetRowDisplayRectangle(0, false);
            MouseEventArgs click = new MouseEventArgs(MouseButtons.Right, 1, row.X + 5, row.Y + 5, 0);
            Raise(PluginList, "OnMouseDown", click);
            Raise(PluginList, "OnMouseClick", click);
            return Find<MenuComponent>("m_commonMenu").ShownContext;
        }

        public static void Click(ToolStripItem item)
        {
            Raise(item.Owner, "OnItemClicked", new ToolStripItemClickedEventArgs(item));
        }

        /// <summary>
        /// Does what the user does in the setup popup once it opens.
        /// </summary>
        public static void OnPopup(Action<ConfigurationPopup> action)
        {
            var timer = new System.Windows.Forms.Timer() { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                ConfigurationPopup popup = Application.OpenForms.OfType<ConfigurationPopup>().FirstOrDefault();
                if (popup != null && popup.Visible)
                {
                    timer.Dispose();
                    action(popup);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Runs the window's messages until the condition holds; fails after the timeout.
        /// </summary>
        public static void Pump(Func<bool> until, int timeoutMs = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!until())
            {
                if (DateTime.Now >= end)
                {
                    throw new TimeoutException();
                }
                Wait(10);
            }
        }

        /// <summary>
        /// Runs the window's messages for a while.
        /// </summary>
        public static void Wait(int ms = 100)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            } while (DateTime.Now < end);
        }

        public void Dispose()
        {
            if (!Form.IsDisposed)
            {
                Form.Close();
                Wait();
            }
            Console.SetOut(m_stdout);
        }
    }
}
