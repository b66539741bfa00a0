/*
 * Checks the viewer form as started from the units file: the device tree, the upper-menu buttons,
 * closing, and room-refresh answers from the console. Requests to the console are read from
 * viewer.Requests as text lines, mostly the last one; answers are fed in by calling OnResponse
 * directly, once from a thread of its own.
 */
using System;
using System.Linq;
using System.Threading;
using CommonLib;
using System.Windows.Forms;
using Xunit;

namespace ViewerTests
{
    /// <summary>
    /// The viewer as the console starts it: device tree, upper menu, and closing.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void WindowShowsDeviceTreeFromUnitsFile()
        {
            using (Viewer viewer = new Viewer())
            {
                TreeView tree = viewer.Find<TreeView>("DeviceTree");
                // Only two sites head the tree; Parking gate sits under NVR Head office, and
                // Server room is shown here though plug-ins are not given it.
                Assert.Equal(new[] { "Head office", "Warehouse" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "Lobby PTZ", "Entrance", "Server room", "Parking gate", "Door contact", "Siren" },
                    tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "NVR Head office").Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Contains("request GET_DEVICE_TREE_LIST 13 units", viewer.Requests);
                Assert.Equal(251, viewer.Find<SplitContainer>("m_treePluginSplitter").SplitterDistance);
            }
        }

        [Fact]
        public void LoginButtonFirstOpensLoginFormThenLogsOutAndClearsTree()
        {
            using (Viewer viewer = new Viewer())
            {
                Button button = viewer.Find<Button>("LogOut");
                Label loginId = viewer.Find<Label>("Login_ID");
                TreeView tree = viewer.Find<TreeView>("DeviceTree");

                // The button takes turns: the first press asks for the login form and keeps the
                // tree, the second logs out, hides Login_ID, empties the tree and changes its
                // text, and the third asks for the login form again.
                button.PerformClick();
                Assert.Equal("request LOGINFORM", viewer.Requests.Last());
                Assert.True(loginId.Visible);
                Assert.NotEmpty(tree.Nodes);

                button.PerformClick();
                Assert.Equal("request LOGOUT", viewer.Requests.Last());
                Assert.Equal("로그인", button.Text);
                Assert.False(loginId.Visible);
                Assert.Empty(tree.Nodes);

                button.PerformClick();
                Assert.Equal("request LOGINFORM", viewer.Requests.Last());

                // The console may answer a logout on another thread.
                loginId.Visible = true;
                // Login_ID is shown again above so the off-thread logout has something to hide;
                // any exception on the answer thread is kept in offThread.
                Exception offThread = null;
                bool checkedBefore = Control.CheckForIllegalCrossThreadCalls;
                // With the check on, touching a control from the answer thread throws; the flag is
                // static, so finally restores it for other tests.
                Control.CheckForIllegalCrossThreadCalls = true;
                try
                {
                    Thread answer = new Thread(() =>
                    {
                        try { viewer.Form.OnResponse(new RequestObj(REQ_TYPE.LOGOUT)); }
                        catch (Exception ex) { offThread = ex; }
                    });
                    answer.Start();
                    // Pumping instead of Join keeps the UI thread handling messages, which a call
                    // marshalled from the answer thread needs in order to finish.
                    Viewer.Pump(() => !answer.IsAlive);
                }
                finally
                {
                    Control.CheckForIllegalCrossThreadCalls = checkedBefore;
                }
                Assert.Null(offThread);
                Assert.False(loginId.Visible);
            }
        }

        [Fact]
        public void LockButtonSendsUiLock()
        {
            using (Viewer viewer = new Viewer())
            {
                viewer.Find<Button>("UiLock").PerformClick();
                Assert.Equal("request UPPER_ML_UI_LOCK", viewer.Requests.Last());
            }
        }

        [Fact]
        public void ClosingAsksToHideViewerAndStopsPluginsBeforeWindowGoes()
        {
            using (Viewer viewer = new Viewer())
            {
                // The sample is the only plug-in found.
                string plugin = viewer.Form.m_pluginManager.GetPluginPaths().Single();
                viewer.Form.StartPlugin(plugin);
                Assert.True(viewer.Form.m_pluginManager.IsPluginActive(plugin));

                // After Close the form is disposed, the last request asks the console to hide this
                // viewer, the plug-in is stopped and m_lstInput is empty.
                viewer.Form.Close();

                Assert.True(viewer.Form.IsDisposed);
                Assert.Equal("request SHOW_VIEWER MISMATCH_PLUGIN_VWR show=False", viewer.Requests.Last());
                Assert.False(viewer.Form.m_pluginManager.IsPluginActive(plugin));
                Assert.Empty(viewer.Form.m_lstInput);
            }
        }
    
        [Fact]
        public void RoomRefreshActsOnlyWhenThisViewerIsHidden()
        {
            using (Viewer viewer = new Viewer())
            {
                string plugin = viewer.Form.m_pluginManager.GetPluginPaths().Single();
                viewer.Form.StartPlugin(plugin);
                // Neither entry is the case the refresh acts on: one is for another viewer type,
                // the other says this viewer is shown; the third answer names this type but
                // carries E_VIEWER_INCLOSE. After all three the plug-in must still be active.
                ShowViewer[] others = { new ShowViewer() { m_nManType = MAN_TYPE.PLUGIN_VIEW_MAN }, new ShowViewer() { m_nManType = MAN_TYPE.MISMATCH_PLUGIN_VWR, m_bShow = true } };
                foreach (ShowViewer other in others)
                {
                    RequestObj refresh = new RequestObj(REQ_TYPE.M_REFRESH_ROOM);
                    refresh.m_lstData.Add(other);
                    viewer.Form.OnResponse(refresh);
                }
                RequestObj refused = new RequestObj(REQ_TYPE.M_REFRESH_ROOM) { m_nResCode = RES_CODE.E_VIEWER_INCLOSE };
                refused.m_lstData.Add(new ShowViewer() { m_nManType = MAN_TYPE.MISMATCH_PLUGIN_VWR });
                viewer.Form.OnResponse(refused);

                Assert.True(viewer.Form.m_pluginManager.IsPluginActive(plugin));
            }
        }
    }
}
