// Stand-in for the video-surveillance console: it fills the data center from a units file, creates
// the viewer and a main manager, links the two both ways, starts the viewer's service and runs it.
using System;
using System.IO;
using System.Windows.Forms;
using CommonLib.Channels;
using DllPluginViewMan;

namespace ConsoleHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            string unitsFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "units.txt");
            UnitsFile.Load(unitsFile, DataCenter.GetInstance());

            PluginViewForm viewer = Start();
            Application.Run(viewer);
            return 0;
        }

        /// <summary>
        /// Creates the viewer and the main manager, links them and starts the viewer's service.
        /// </summary>
        public static PluginViewForm Start()
        {
            PluginViewForm viewer = new PluginViewForm();
            MainManager main = new MainManager();
            main.Link(viewer);
            viewer.StartService();
            return viewer;
        }
    }
}
