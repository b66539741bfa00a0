/*
 * Drives the viewer form's plug-in handling through the Viewer harness and the sample plug-in: the
 * list row, opening by double click, the Setup popup and what PluginRegistry saves, stopping on
 * tab close, restoring open tabs, registry clean-up on start, the units the plug-in lists and a
 * unit dragged onto it with the real mouse. Viewer(freshRegistry: false) starts from the registry
 * file the previous viewer left, so the tab-restore test chains three viewers through that file.
 */
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DllPluginViewMan;
using Stw.Ssm.Core.Runtime.ExtensionManager;
using Xunit;

namespace ViewerTests
{
    /// <summary>
    /// The plug-in list, tabs, settings and registry, through the viewer and the sample plug-in.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// Writes all five settings of the sample's entry through the form's own registry; the
        /// fixed password and port let later checks see which fields a save keeps.
        /// </summary>
        private static void StoreSettings(Viewer viewer, string id, string ip)
        {
            PluginMetadata meta = viewer.Form.m_pluginRegistry.GetRegisteredPluginMeta(viewer.SamplePluginPath);
            meta.ID = id;
            meta.Password = "secret";
            meta.IP = ip;
            meta.Port = "4520";
            meta.CustomizingText = "hello";
            viewer.Form.m_pluginRegistry.UpdatePluginMeta(meta);
        }

        [Fact]
        public void DoubleClickOpensListedPluginInOneTabWithStoredSettings()
        {
            using (Viewer viewer = new Viewer())
            {
                Assert.Equal("SamplePlugin", viewer.PluginList.Rows[0].Cells[0].Value);
                // The row keeps the plug-in path in Tag, the key the registry and plug-in manager
                // are asked with.
                Assert.Equal(viewer.SamplePluginPath, viewer.PluginList.Rows[0].Tag);
                StoreSettings(viewer, "operator", "127.0.0.1");

                viewer.DoubleClickPlugin();
                // The second double click must not add a second tab.
                viewer.DoubleClickPlugin();

                Assert.Equal(new[] { "SamplePlugin" }, viewer.Tabs.TabPages.Cast<TabPage>().Select(page => page.Text));
                // The plug-in's OnStart builds this from the stored settings; the password is left
                // out.
                Assert.Equal("ID: operator  IP: 127.0.0.1  Port: 4520  Text: hello", viewer.Find<Label>("SettingsLabel").Text);
                Assert.True(viewer.Form.m_pluginManager.IsPluginActive(viewer.SamplePluginPath));
            }
        }

        [Fact]
        public void SetupPopupShowsRegistrySettingsAndSavesOnlyOnOk()
        {
            using (Viewer viewer = new Viewer())
            {
                StoreSettings(viewer, "operator", "");
                // Setup is the first menu item and is enabled while the plug-in is not running;
                // once it is opened below, the item is disabled.
                ToolStripItem setup = viewer.RightClickPlugin().Items[0];
                Assert.Equal("Setup", setup.Text);
                Assert.True(setup.Enabled);

                string shownId = null;
                // The popup must show the stored ID; typing over it and pressing Cancel leaves the
                // registry ID as operator.
                Viewer.OnPopup(popup =>
                {
                    shownId = popup.GetIdValue();
                    Viewer.Find<TextBox>(popup, "m_txtID").Text = "typed";
                    Viewer.Find<Button>(popup, "m_btnCancel").PerformClick();
                });
                Viewer.Click(setup);
                Assert.Equal("operator", shownId);
                Assert.Equal("operator", viewer.Form.m_pluginRegistry.GetRegisteredPluginMeta(viewer.SamplePluginPath).ID);

                Viewer.OnPopup(popup =>
                {
                    Viewer.Find<TextBox>(popup, "m_txtID").Text = "typed";
                    // On OK, 80a81 is saved as 8081 without its letter, the empty IP as three
                    // dots, and the password untouched.
                    Viewer.Find<TextBox>(popup, "m_txtPort").Text = "80a81";
                    Viewer.Find<Button>(popup, "m_btnOK").PerformClick();
                });
                Viewer.Click(viewer.RightClickPlugin().Items[0]);
                // A registry loaded anew from its file shows OK wrote the settings out, not only
                // into memory.
                PluginRegistry saved = new PluginRegistry();
                saved.LoadPluginMetadata();
                PluginMetadata meta = saved.GetRegisteredPluginMeta(viewer.SamplePluginPath);
                Assert.Equal(new[] { "typed", "secret", "...", "8081", "hello" }, new[] { meta.ID, meta.Password, meta.IP, meta.Port, meta.CustomizingText });

                viewer.DoubleClickPlugin();
                Assert.False(viewer.RightClickPlugin().Items[0].Enabled);

                // A popup made with no parent can still be shown.
                using (ConfigurationPopup withoutParent = new ConfigurationPopup(null))
                {
                    withoutParent.Show();
                    Assert.True(withoutParent.Visible);
                }
            }
        }
    
        [Fact]
        public void ClosedTabStopsPluginAndWindowClosingSavesOpenTabsForNextStart()
        {
            using (Viewer viewer = new Viewer())
            {
                viewer.DoubleClickPlugin();
                // Closing the tab through the tab control stops the plug-in as well as removing
                // the tab.
                viewer.Find<Rensato.Ssm.Ui.Controls.ChromeTabControl>("PluginTab").CloseTab(viewer.Tabs.SelectedTab);
                Assert.Equal(0, viewer.Tabs.TabCount);
                Assert.False(viewer.Form.m_pluginManager.IsPluginActive(viewer.SamplePluginPath));

                // This tab is still open when the viewer is disposed, so the next viewer starts
                // with it selected and the plug-in running.
                viewer.DoubleClickPlugin();
                Assert.Equal(1, viewer.Tabs.TabCount);
            }

            using (Viewer viewer = new Viewer(freshRegistry: false))
            {
                Assert.Equal("SamplePlugin", viewer.Tabs.SelectedTab.Text);
                Assert.True(viewer.Form.m_pluginManager.IsPluginActive(viewer.SamplePluginPath));
                // Closed here, so the third viewer starts with no tab.
                viewer.Find<Rensato.Ssm.Ui.Controls.ChromeTabControl>("PluginTab").CloseTab(viewer.Tabs.SelectedTab);
            }

            using (Viewer viewer = new Viewer(freshRegistry: false))
            {
                Assert.Equal(0, viewer.Tabs.TabCount);
            }
        }

        [Fact]
        public void StartUnregistersPluginsWhoseFileIsGoneAndRegistersNewOnes()
        {
            File.Delete(PluginRegistry.FilePath);
            PluginRegistry registry = new PluginRegistry();
            registry.LoadPluginMetadata();
            // An entry for a file that does not exist, with TabOrder 0.
            registry.RegisterPluginMeta(new PluginMetadata() { Path = "/gone/OldPlugin.dll", TabOrder = 0 });

            using (Viewer viewer = new Viewer(freshRegistry: false))
            {
                // On start only the sample remains: the gone entry is dropped and the sample is
                // registered anew with empty settings and TabOrder -1.
                PluginMetadata meta = viewer.Form.m_pluginRegistry.GetRegisteredPluginMetas().Single();
                Assert.Equal(viewer.SamplePluginPath, meta.Path);
                Assert.Equal(new[] { "", "", "", "", "" }, new[] { meta.ID, meta.Password, meta.IP, meta.Port, meta.CustomizingText });
                Assert.Equal(-1, meta.TabOrder);
            }
        }

        [Fact]
        public void PluginListsTheUnitsTheUserGroupSees()
        {
            using (Viewer viewer = new Viewer())
            {
                viewer.DoubleClickPlugin();

                // One line per list in the order OnStart writes them, blank lines left out. Server
                // room, though under NVR Head office in the device tree, appears in none of them.
                Assert.Equal(new[]
                {
                    "Sites: Head office, Warehouse, Parking",
                    "Cameras: Lobby PTZ, Entrance, Loading dock, Parking gate",
                    "Cameras of Head office: Lobby PTZ, Entrance",
                    "Cameras of NVR Head office: Lobby PTZ, Entrance, Parking gate",
                    "Cameras of NVR Warehouse: Loading dock",
                    "Devices: NVR Head office, NVR Warehouse",
                    "Alarm inputs: Door contact",
                    "Alarm outputs: Siren",
                    "Transaction servers: POS server",
                    "Language: ENGLISH",
                }, viewer.Find<TextBox>("UnitsBox").Lines.Where(line => line.Length > 0));
            }
        }
    
        [Fact]
        public void DraggingCameraFromDeviceTreeOntoPluginHandsItTheUnit()
        {
            using (Viewer viewer = new Viewer())
            {
                viewer.DoubleClickPlugin();
                TreeView tree = viewer.Find<TreeView>("DeviceTree");
                // Found by its key; the drop below shows it is the Entrance camera.
                TreeNode camera = tree.Nodes.Find("30000000-0000-0000-0000-000000000002", true).Single();
                Label dropped = viewer.Find<Label>("DroppedLabel");
                // Screen points 10 pixels into the node at half its height, and inside the label.
                Point from = tree.PointToScreen(new Point(camera.Bounds.X + 10, camera.Bounds.Y + camera.Bounds.Height / 2));
                Point to = dropped.PointToScreen(new Point(20, 10));

                // The user's mouse, on the display the viewer runs on.
                Process mouse = Process.Start("xdotool", string.Format(
                    "mousemove {0} {1} mousedown 1 sleep 0.3 mousemove {2} {3} sleep 0.3 mousemove {4} {5} sleep 0.3 mousemove {6} {7} sleep 0.3 mouseup 1",
                    from.X, from.Y, from.X + 10, from.Y, to.X, to.Y, to.X + 2, to.Y + 2));
                // xdotool presses on the node, moves 10 pixels with the button held, goes to the
                // label, moves 2 more pixels there and releases, pausing 0.3 seconds between
                // steps; Pump keeps messages flowing until it has exited and the label has
                // changed, with 10000 as the limit.
                Viewer.Pump(() => mouse.HasExited && dropped.Text != "Drop a unit here", 10000);

                Assert.Equal("Dropped: Entrance", dropped.Text);
            }
        }
    }
}
