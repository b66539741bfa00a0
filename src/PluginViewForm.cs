/*
 * Hosts extension plugins in a tabbed window beside a device tree, and brokers their access to
 * cameras and thumbnails. StartService composes the plugin SDK runtime into this form's [Import]
 * fields, syncs the plugin registry with the plugins the manager reports, fills the plugin list
 * and reopens the tabs saved last time. Plugins open streams through ShowVideo, which stores each
 * media id with the owning plugin path and, when given a rendering control, a renderer. OnResponse
 * and OnMedia route incoming data by those ids. Closing a tab or hiding the viewer stops that
 * plugin's streams and disposes its renderers. Every outgoing request goes through Request to the
 * BASE_MAIN manager.
 */
using CommonLib;
using CommonLib.Channels;
using CommonLib.Channels.Entities;
using CommonLib.Control;
using DllPluginViewMan.FrameworkImpl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Direct2DScreen;
using LogLib;
using CommonCustomControlLib;

using Rensato.Ssm.Ui.Controls;
using Stw.Ssm.Common.Types.Gis;
using Stw.Ssm.Common.Types.Units;
using Stw.Ssm.Core.Runtime.ExtensionManager;
using Stw.Ssm.Core.Runtime.ExtensionManager.Constants;
using Stw.Ssm.Runtime.Util.ModelAdapters;
using Stw.Ssm.Sdk.Extension;
using Stw.Ssm.Sdk.Extension.Services;

namespace DllPluginViewMan
{
    /// <summary>
    /// Manager form of type PLUGIN_VIEW_MAN. Its plugin services stay null until StartService
    /// composes the SDK runtime, so only the constructor's UI wiring is in place before then.
    /// </summary>
    public class PluginViewForm : CommonCustomControlLib.DockingCustomForm
    {
        /// <summary>
        /// Filled by m_composer.Compose(this) in ComposePluginSDKRuntime and null until then. It
        /// holds each plugin's saved settings, tab order and selected flag.
        /// </summary>
        [Import]
        public PluginRegistry m_pluginRegistry = null;

        /// <summary>
        /// Set from InitPluginFramework in StartService. When it is false, the plugin list is left
        /// empty and no saved tabs are reopened.
        /// </summary>
        public bool m_bPluginFrameworkLoaded = false;
        /// <summary>
        /// Toggled by the upper menu's control button. It becomes true as soon as a login form is
        /// requested and false when a logout is sent, so the same button alternates between the two
        /// requests.
        /// </summary>
        private bool m_bCheckLoginState = false;
        bool m_bIsOpenAboveMenu = false;

        /// <summary>
        /// Composition container built in ComposePluginSDKRuntime. LoadPlugins later adds the
        /// plugin folder to this same instance, so composition must succeed before LoadPlugins
        /// runs.
        /// </summary>
        private Stw.Ssm.Runtime.Util.Composition.Composer m_composer = null;

        /// <summary>
        /// Imported service. InitDataCenter hands it the shared data center only when it is the
        /// concrete ConsoleDataService.
        /// </summary>
        [System.ComponentModel.Composition.Import]
        private Stw.Ssm.Sdk.Extension.Services.ExtensionDataService m_consoleDataService = null;

        /// <summary>
        /// Imported service. InitMediaService gives it a reference to this form only when it is the
        /// concrete ConsoleMediaService.
        /// </summary>
        [System.ComponentModel.Composition.Import]
        private Stw.Ssm.Sdk.Extension.Services.ExtensionMediaService m_consoleMediaService = null;

        /// <summary>
        /// Starts, stops and hosts plugins by their path. It is imported, so it is null until
        /// composition has run.
        /// </summary>
        [System.ComponentModel.Composition.Import]
        public PluginManager m_pluginManager = null;

        private CommonLib.Channels.DataCenter m_UnitCenter = null;

        /// <summary>
        /// Converts device-tree items into the SDK unit type that OnDeviceTreeDrag hands to the
        /// drag-and-drop operation.
        /// </summary>
        [System.ComponentModel.Composition.Import]
        private ModelAdapter modelAdapter = null;

        /// <summary>
        /// mediaid, D2dSwapRendererKey
        /// </summary>
        private Dictionary<uint, KeyValuePair<string, D2dSwapRender>> m_dicRenderers = new Dictionary<uint, KeyValuePair<string, D2dSwapRender>>();
        /// <summary>
        /// Media id mapped to the owning plugin path and camera uuid, for every stream opened by
        /// ShowVideo. OnMedia forwards frames only for ids found here. The path lets a closing tab
        /// stop just its own plugin's streams.
        /// </summary>
        private Dictionary<uint, KeyValuePair<string, Guid>> m_dicMediaOpenCams = new Dictionary<uint, KeyValuePair<string, Guid>>();

        /// <summary>
        /// Maps each open tab to the plugin control hosted in it. PluginTab_ControlAdded adds the
        /// entries and PluginTab_ControlRemoved removes them. SavePluginTabOrder and
        /// RunLastOpenedPlugins read it.
        /// </summary>
        private Dictionary<TabPage, Plugin> m_dicTabPage = new Dictionary<TabPage, Plugin>();

        /// <summary>
        /// Process-wide data center, used to look up cameras, their parent recorders, parent uuids
        /// and the user group's permissions.
        /// </summary>
        private CommonLib.Channels.DataCenter m_dataCenter = CommonLib.Channels.DataCenter.GetInstance();

        /// <summary>
        /// Sequence id of the pending thumbnail request, where 0 means nothing is pending.
        /// RequestThumbnail sets it and any GET_THUMBNAIL response resets it to 0.
        /// </summary>
        uint ThumbnailRequestSequenceID = 0;
        /// <summary>
        /// Last thumbnail received. A response without a Thumbnail leaves the earlier one in place,
        /// so GetThumbnailImage can return an older image.
        /// </summary>
        CommonLib.Control.Thumbnail ThumbnailImage = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer TreePluginSplitter;
        private CommonModuleLib.MenuComponent CommonMenu;
        private System.Windows.Forms.Panel FormUpper;
        private CommonMenuControlLib.CommonUpperViewMenu PluginUpperMenu;
        /// <summary>
        /// Tab strip with one TabPage per running plugin. Its inner TabControl's ControlAdded and
        /// ControlRemoved events keep m_dicTabPage in step with the open tabs.
        /// </summary>
        private Rensato.Ssm.Ui.Controls.ChromeTabControl PluginTab;

        /// <summary>
        /// Builds the controls, tags the form with its manager type, then wires the menu,
        /// plugin-list and device-tree events. No plugins are loaded here; that happens in
        /// StartService.
        /// </summary>
        public PluginViewForm()
        {
            InitializeComponent();
            // RequestEx pushes this manager type onto every request, so the receiver can tell
            // which manager sent it.
            m_nManType = MAN_TYPE.PLUGIN_VIEW_MAN;

            // The closing handler can cancel the close when the base class reports that the viewer
            // is being hidden instead.
            this.FormClosing += PluginViewForm_FormClosing;
            PluginUpperMenu.ControlEvent += PluginUpperMenu_ControlEvent;
            PluginUpperMenu.UiLockEvent += PluginUpperMenu_UiLockEvent;
            // A right-click on the plugin list opens the setup menu, and a double-click starts the
            // plugin.
            CommonMenu.PluginList.MouseClick += OnPluginClick;
            CommonMenu.PluginList.DoubleClick += OnPluginDoubleClick;
            CommonMenu.DeviceTreeDrag += OnDeviceTreeDrag;
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowText")]
        public static extern bool SetWindowText(IntPtr hWnd, string lpString);

        /// <summary>
        /// Forwards the upper menu's UI-lock action as an UPPER_ML_UI_LOCK request with no payload.
        /// </summary>
        private void PluginUpperMenu_UiLockEvent(object sender, EventArgs e)
        {
            RequestObj ReqObj = new RequestObj();
            ReqObj.m_nCommand = REQ_TYPE.UPPER_ML_UI_LOCK;
            Request(ref ReqObj);
        }

        /// <summary>
        /// One button serves as both login and logout. In the logged-in state it resets the
        /// caption, hides the id label and sends LOGOUT. Otherwise it sends LOGINFORM and flags the
        /// state as logged in as soon as the form is requested.
        /// </summary>
        private void PluginUpperMenu_ControlEvent(object sender, EventArgs e)
        {
            RequestObj ReqObj = new RequestObj();

            if (m_bCheckLoginState == true)
            {
                m_bCheckLoginState = false;

                PluginUpperMenu.LogOut.Text = "로그인";
                PluginUpperMenu.Login_ID.Visible = false;

                ReqObj.m_nCommand = REQ_TYPE.LOGOUT;
                Request(ref ReqObj);
            }
            else if (m_bCheckLoginState == false)
            {
                m_bCheckLoginState = true;

                ReqObj.m_nCommand = REQ_TYPE.LOGINFORM;
                Request(ref ReqObj);
            }
        }
        /// <summary>
        /// Asks the base class to hide the MISMATCH_PLUGIN_VWR viewer. When that answer is
        /// E_VIEWER_INCLOSE the close is cancelled and the form stays alive; otherwise the input
        /// list is emptied before the form closes.
        /// </summary>
        private void PluginViewForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (base.ShowViewer(MAN_TYPE.MISMATCH_PLUGIN_VWR, false) == (int)RES_CODE.E_VIEWER_INCLOSE)
            {
                e.Cancel = true;
                return;
            }

            m_lstInput.Clear();
        }

        /// <summary>
        /// Acts only on a response that is not E_VIEWER_INCLOSE, whose first data item is a
        /// ShowViewer with m_bShow false, and whose target is MISMATCH_PLUGIN_VWR. It then releases
        /// all renderers, stops all open streams and all plugins, and saves the tab order so
        /// RunLastOpenedPlugins can reopen the same tabs later.
        /// </summary>
        public void Res_ShowViewer(RequestObj ResObj)
        {
            if ((ResObj.m_nResCode == RES_CODE.E_VIEWER_INCLOSE) ||
                (((ShowViewer)ResObj.m_lstData[0]).m_bShow == true))
            {
                return;
            }

            if (((ShowViewer)ResObj.m_lstData[0]).m_nManType != MAN_TYPE.MISMATCH_PLUGIN_VWR)
            {
                return;
            }

            // Each renderer is closed, released and disposed in that order. Entries already
            // disposed are skipped, but the Clear below still removes them.
            foreach (var item in m_dicRenderers)
            {
                if (item.Value.Value != null && !item.Value.Value.IsDisposed)
                {
                    item.Value.Value.MediaClose();
                    item.Value.Value.Release();
                    item.Value.Value.Dispose();
                }
            }
            m_dicRenderers.Clear();

            // Each stop request carries the camera uuid, its parent uuid from the data center and
            // the media id the stream was opened under.
            foreach (var item in m_dicMediaOpenCams)
            {
                CommonLib.Control.MediaReq mediaReq = new CommonLib.Control.MediaReq();
                mediaReq.Uuid = item.Value.Value;
                mediaReq.ParentUuid = m_dataCenter.GetParentUuid(item.Value.Value);
                mediaReq.m_nMediaID = item.Key;

                RequestObj resReqObj = new RequestObj(REQ_TYPE.EVENT_STREAM_STOP);
                resReqObj.m_lstData.Add(mediaReq);
                Request(ref resReqObj);
            }
            m_dicMediaOpenCams.Clear();

            // The tab order is saved after streams and plugins are stopped. The TabPages
            // themselves are not removed here, so OrderedTabPages still lists what was open.
            m_pluginManager.StopPluginAll();

            SavePluginTabOrder(PluginTab.OrderedTabPages);
        }
        /// <summary>
        /// Persists which plugins had tabs and in what order. Every registered meta is first reset;
        /// then each tab mapped in m_dicTabPage gets its index in orderedList as TabOrder, plus
        /// Selected if it is the current tab. Example: tabs [A, B, C] with B selected store A=0,
        /// B=1 Selected, C=2, and every other plugin keeps -1.
        /// </summary>
        public void SavePluginTabOrder(List<TabPage> orderedList)
        {
            // First set -1 to plugin meta TabOrder 
            // Because the tabs opened means the visible plugins.
            // So we should set TabOrder otherwise nearly all of the plugins are visible if we didn't do this.
            IEnumerable<PluginMetadata> prevPluginMetas = m_pluginRegistry.GetRegisteredPluginMetas();
            foreach(PluginMetadata prevMeta in prevPluginMetas)
            {
                prevMeta.TabOrder = -1;
                prevMeta.Selected = false;
                m_pluginRegistry.UpdatePluginMeta(prevMeta);
            }

            // Set the indexes of the tabs from zero
            foreach (TabPage tab in orderedList)
            {
                // Tabs missing from m_dicTabPage are skipped but still count in IndexOf, so the
                // stored orders can have gaps. RunLastOpenedPlugins only sorts by these values, so
                // gaps do not change the reopening order.
                if (m_dicTabPage.ContainsKey(tab))
                {
                    Plugin plugin = m_dicTabPage[tab];
                    // The registry is keyed by the plugin's path, the same key used by the plugin
                    // manager and the context menu.
                    var meta = m_pluginRegistry.GetRegisteredPluginMeta(plugin.Path);
                    meta.TabOrder = orderedList.IndexOf(tab);

                    if(PluginTab.SelectedTab == tab)
                    {
                        meta.Selected = true;
                    }

                    m_pluginRegistry.UpdatePluginMeta(meta);
                }
            }
        }

        /// <summary>
        /// Switches the header artwork between its active and inactive look on activation and focus
        /// changes. The message is then passed to the base form, except in the one early return
        /// below.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Only the low word of WParam holds the activation state (the high word is the
                // minimized flag), which is why each test masks with 0xFFFF.
                case CommonLib.Defines.WM_ACTIVATE:      //Windows WM_ACTIVATE  Message 코드 
                                                         /*
                                                          * 0 = WA_INACTIVE: 비활성화
                                                          * 1.WA_ACTIVE: 키보드에 의해 활성화
                                                          * 2.WA_CLICKACTIVE:마우스에 의해 활성화
                                                          */
                    if (((int)m.WParam & 0xFFFF) == 0)
                    {
                        // For WA_INACTIVE, LParam is the window being activated. When that window
                        // belongs to a control of this process, the inactive look is applied only
                        // if CommUtil.ChangeTilteEnable accepts the control's name.
                        if (IntPtr.Zero != m.LParam)    // 비활성화 
                        {
                            Control curCtr = Control.FromChildHandle((IntPtr)m.LParam);
                            if (curCtr != null)
                            {
                                if (CommonLib.CommUtil.ChangeTilteEnable(curCtr.Name))
                                {
                                    SetFormHeaderImage(false);
                                }
                                // Returning here skips base.WndProc for this message, whether or
                                // not the look was changed.
                                return;
                            }
                            else
                            {
                                // Activation went to a window with no managed control, such as
                                // another application's window, so the form always shows inactive.
                                SetFormHeaderImage(false);
                            }
                        }
                    }
                    else if (((int)m.WParam & 0xFFFF) == 1 || ((int)m.WParam & 0xFFFF) == 2)
                    {
                        SetFormHeaderImage(true);
                    }
                    break;
                // For WM_KILLFOCUS, WParam is the window receiving focus. Only a zero value,
                // meaning no window gets the focus, switches the form to inactive.
                case CommonLib.Defines.WM_KILLFOCUS:
                    if (m.WParam == IntPtr.Zero)
                    {
                        SetFormHeaderImage(false);
                    }
                    break;
                default:
                    break;
            }
            base.WndProc(ref m);
        }
        /// <summary>
        /// Swaps the upper panel, header and caption-button images between the active and inactive
        /// resource sets. The restore button reuses the maximize image in both sets.
        /// </summary>
        public void SetFormHeaderImage(bool bActivate)
        {            
            if (bActivate)
            {
                FormUpper.BackgroundImage = DllPluginViewMan.Properties.Resources.top_header_bg_active;
                FormHeader.BackgroundImage = DllPluginViewMan.Properties.Resources.top_window_bg_active;
                CloseButtonImageSet = DllPluginViewMan.Properties.Resources.window_close;
                MaximizeButtonImageSet = DllPluginViewMan.Properties.Resources.window_max;
                MinimizeButtonImageSet = DllPluginViewMan.Properties.Resources.window_mini;
                RestoreButtonImageSet = DllPluginViewMan.Properties.Resources.window_max;
            }
            else
            {
                FormUpper.BackgroundImage = DllPluginViewMan.Properties.Resources.top_header_bg_disactive;
                FormHeader.BackgroundImage = DllPluginViewMan.Properties.Resources.top_window_bg_disactive;
                CloseButtonImageSet = DllPluginViewMan.Properties.Resources.window_close_dis;
                MaximizeButtonImageSet = DllPluginViewMan.Properties.Resources.window_max_dis;
                MinimizeButtonImageSet = DllPluginViewMan.Properties.Resources.window_mini_dis;
                RestoreButtonImageSet = DllPluginViewMan.Properties.Resources.window_max_dis;
            }


        }

        /// <summary>
        /// Applies the tab colour theme to PluginTab after the base load has run.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Set Theme
            Stylist.SetStyle<IStylistable>(PluginTab,
                new ColorSet(Color.FromArgb(60, 60, 60), Color.FromArgb(28, 128, 234), Color.FromArgb(0, 122, 204), Color.FromArgb(200, 200, 200), Color.FromArgb(0, 122, 204)),
                new ColorSet(Color.White)
            );
        }

        /// <summary>
        /// Shows a one-item setup menu when a single plugin row is right-clicked. Rows whose tag is
        /// null or Empty_Cells get no menu.
        /// </summary>
        private void OnPluginClick(object sender, MouseEventArgs args)
        {
            if (args.Button != MouseButtons.Right)
            {
                return;
            }

            DataListView view = sender as DataListView;
            if (view == null)
            {
                return;
            }

            if (view.SelectedRows.Count != 1)
            {
                return;
            }

            string pluginPath = view.SelectedRows[0].Tag as string;
            if (pluginPath == null || pluginPath == "Empty_Cells")
            {
                return;
            }

            // The row under the pointer is checked separately from the selection. A negative index
            // shows no menu even when a row is selected.
            int selected_row_index = CommonMenu.GetCustomListRowByPoint(args.X, args.Y);

            if (selected_row_index >= 0)
            {
                ContextMenuStrip contextMenu = new ContextMenuStrip();

                ToolStripMenuItem setupMenu = new ToolStripMenuItem();
                setupMenu.Text = Language.GetInstance().GetText("IDS_CMS_SETUP");
                // Setup is disabled while the plugin runs; PluginList_ItemClicked repeats the same
                // check.
                if (m_pluginManager.IsPluginActive(pluginPath))
                {
                    setupMenu.Enabled = false;
                }

                // The plugin path travels in the menu's Tag so PluginList_ItemClicked can read it
                // back.
                contextMenu.Tag = pluginPath;
                contextMenu.Items.Add(setupMenu);
                contextMenu.ItemClicked += PluginList_ItemClicked;
                // Disposal is deferred with BeginInvoke, so the menu is not disposed inside its
                // own Closed handler.
                contextMenu.Closed += (s, e) => BeginInvoke(new Action(contextMenu.Dispose));
                CommonMenu.ShowContext(contextMenu, args.X, args.Y);
            }         
        }

        /// <summary>
        /// Opens the configuration popup for the path held in the menu's Tag. The popup is
        /// prefilled from the registry metadata when it exists. On OK, a new metadata record for
        /// that path is written to the registry.
        /// </summary>
        private void PluginList_ItemClicked(object sender, ToolStripItemClickedEventArgs args)
        {
            ContextMenuStrip contextMenu = sender as ContextMenuStrip;
            if (contextMenu == null)
            {
                return;
            }

            string pluginPath = contextMenu.Tag as string;
            if (pluginPath == null || pluginPath == string.Empty)
            {
                return;
            }

            // Checked again because the plugin may have started between opening the menu and
            // choosing the item.
            if (m_pluginManager.IsPluginActive(pluginPath))
            {
                return;
            }

            ConfigurationPopup popup = new ConfigurationPopup(this);
            popup.SetHeaderText(Language.GetInstance().GetText("IDS_CMS_SETUP") + ":");
            popup.SetIdText(Language.GetInstance().GetText("IDS_CMS_ID") + ":");
            popup.SetPasswordText(Language.GetInstance().GetText("IDS_CMS_PASSWORD") + ":");
            popup.SetIpText("IP:");
            popup.SetPortText(Language.GetInstance().GetText("IDS_CMS_PORT_NUMBER") + ":");
            popup.SetCustomizingTextText(Language.GetInstance().GetText("IDS_CMS_CUSTOMIZING_TEXT"));
            popup.SetOkButtonText(Language.GetInstance().GetText("IDS_CMS_OK"));
            popup.SetCancelButtonText(Language.GetInstance().GetText("IDS_CMS_CANCEL"));

            // When no meta is registered, the popup keeps its own defaults and the saved record
            // carries no copied RegisteredDate.
            PluginMetadata pluginMetadata = m_pluginRegistry.GetRegisteredPluginMeta(pluginPath);
            if (pluginMetadata != null)
            {
                popup.SetIdValue(pluginMetadata.ID);
                popup.SetPasswordValue(pluginMetadata.Password);
                popup.SetIpValue(pluginMetadata.IP);
                popup.SetPortValue(pluginMetadata.Port);
                popup.SetCustomizingTextValue(pluginMetadata.CustomizingText);
            }

            

            // The saved record is rebuilt from the popup values plus the path and the old
            // RegisteredDate, if any. TabOrder and Selected are not copied, so they keep the
            // PluginMetadata defaults.
            if (popup.ShowDialog() == DialogResult.OK)
            {
                PluginMetadata newPluginMetadata = new PluginMetadata();
                newPluginMetadata.Path = pluginPath;
                if (pluginMetadata != null)
                {
                    newPluginMetadata.RegisteredDate = pluginMetadata.RegisteredDate;
                }
                newPluginMetadata.ID = popup.GetIdValue();
                newPluginMetadata.Password = popup.GetPasswordValue();
                newPluginMetadata.IP = popup.GetIpValue();
                newPluginMetadata.Port = popup.GetPortValue();
                newPluginMetadata.CustomizingText = popup.GetCustomizingTextValue();

                m_pluginRegistry.UpdatePluginMeta(newPluginMetadata);
            }
            // A form shown with ShowDialog is hidden rather than disposed when it closes, hence
            // the explicit Dispose after both OK and Cancel.
            popup.Dispose();
        }

        /// <summary>
        /// Starts the plugin of the row double-clicked, provided exactly one row is selected and
        /// its tag is a real path.
        /// </summary>
        private void OnPluginDoubleClick(object sender, EventArgs args)
        {
            DataListViewEx view = sender as DataListViewEx;
            if (view == null)
            {
                return;
            }

            if (view.SelectedRows.Count != 1)
            {
                return;
            }

            string pluginPath = view.SelectedRows[0].Tag as string;
            if (pluginPath == null || pluginPath == "Empty_Cells")
            {
                return;
            }

            StartPlugin(pluginPath);
        }

        /// <summary>
        /// Does nothing for a plugin that is already active, so repeated double-clicks never open a
        /// second tab. Otherwise it passes the stored metadata (if any) to the plugin, starts it,
        /// and puts its control into a new TabPage titled with the descriptor name. The
        /// tab-to-plugin entry is added later by PluginTab_ControlAdded, not here.
        /// </summary>
        public void StartPlugin(string pluginPath)
        {
            if (!m_pluginManager.IsPluginActive(pluginPath))
            {
                PluginMetadata metadata = m_pluginRegistry.GetRegisteredPluginMeta(pluginPath);
                if (metadata != null)
                {
                    // Set plugin meta to plugin.
                    m_pluginManager.SetPluginData(metadata, pluginPath);
                }

                // The metadata is handed over before the plugin is started.
                m_pluginManager.StartPlugin(pluginPath);

                TabPage newTab = new TabPage(m_pluginManager.GetDescriptor(pluginPath).Name);
                m_pluginManager.AddPluginToControl(newTab, pluginPath);
                PluginTab.TabPages.Add(newTab);
            }
        }

        /// <summary>
        /// Records a tab only when its first child control is a Plugin; tabs with other content are
        /// not tracked. Dictionary.Add throws if the same TabPage is added again.
        /// </summary>
        private void PluginTab_ControlAdded(object sender, ControlEventArgs e)
        {
            // The exact type test means subclasses of TabPage are not matched.
            if (e.Control != null && e.Control.GetType() == typeof(TabPage))
            {
                Plugin plugin = null;
                if (e.Control.Controls.Count > 0)
                {
                    if ((plugin = e.Control.Controls[0] as Plugin) != null)
                    {
                        m_dicTabPage.Add(e.Control as TabPage, plugin);
                    }
                }
            }
        }

        /// <summary>
        /// Closing a tab tears down what its plugin owned. It stops the plugin and drops the tab
        /// mapping. It then disposes that plugin's renderers and sends EVENT_STREAM_STOP for each
        /// of its streams, matching on the plugin path stored with every media id.
        /// </summary>
        private void PluginTab_ControlRemoved(object sender, ControlEventArgs e)
        {
            if (e.Control != null && e.Control.GetType() == typeof(TabPage))
            {
                TabPage tabPage = e.Control as TabPage;
                if (m_dicTabPage.ContainsKey(tabPage))
                {
                    string pluginPath = m_dicTabPage[e.Control as TabPage].Path;
                    m_pluginManager.StopPlugin(pluginPath);
                    m_dicTabPage.Remove(tabPage);

                    #region MediaID
                    // Loops over a ToList snapshot because entries are removed inside the loop.
                    // Removing from the dictionary while enumerating it directly would throw.
                    List<KeyValuePair<uint, KeyValuePair<string, D2dSwapRender>>> listRenderer = m_dicRenderers.ToList();
                    foreach (var item in listRenderer)
                    {
                        if (item.Value.Key == pluginPath)
                        {
                            if (item.Value.Value != null && !item.Value.Value.IsDisposed)
                            {
                                item.Value.Value.MediaClose();
                                item.Value.Value.Release();
                                item.Value.Value.Dispose();
                            }
                            m_dicRenderers.Remove(item.Key);
                        }
                    }
                    listRenderer.Clear();
                    #endregion

                    #region CamUID
                    // Uses the same snapshot pattern for the open streams; each stop request is
                    // sent before its id is forgotten.
                    List<KeyValuePair<uint, KeyValuePair<string, Guid>>> listCamId = m_dicMediaOpenCams.ToList();
                    foreach (var item in listCamId)
                    {
                        if (item.Value.Key == pluginPath)
                        {
                            CommonLib.Control.MediaReq mediaReq = new CommonLib.Control.MediaReq();
                            mediaReq.Uuid = item.Value.Value;
                            mediaReq.ParentUuid = m_dataCenter.GetParentUuid(item.Value.Value);
                            mediaReq.m_nMediaID = item.Key;

                            RequestObj resReqObj = new RequestObj(REQ_TYPE.EVENT_STREAM_STOP);
                            resReqObj.m_lstData.Add(mediaReq);
                            Request(ref resReqObj);

                            m_dicMediaOpenCams.Remove(item.Key);
                        }
                    }
                    listCamId.Clear();
                    #endregion
                }
            }
        }

        /// <summary>
        /// Draws the logo centred in the tab area. Example: an 800x600 control with a 200x100 image
        /// draws it at (300, 250).
        /// </summary>
        private void PluginTab_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawImageUnscaled(DllPluginViewMan.Properties.Resources.ssm_plugin_img, 
                (PluginTab.Width - DllPluginViewMan.Properties.Resources.ssm_plugin_img.Width) / 2,
                (PluginTab.Height - DllPluginViewMan.Properties.Resources.ssm_plugin_img.Height) / 2);
        }

        /// <summary>
        /// Dispatches manager responses by command and returns 0 in every case. Responses that
        /// arrive while the form is disposing or disposed are ignored.
        /// </summary>
        public override int OnResponse(RequestObj resObj)
        {
            if(this.Disposing || this.IsDisposed)
            {
                return 0;
            }

            switch (resObj.m_nCommand)
            {
                case REQ_TYPE.GET_DEVICE_TREE_LIST:
                    CommonMenu.OnResponse(resObj);
                    break;
                // A stream response goes only to the renderer registered under its media id.
                // Streams opened without a rendering control have no renderer, so nothing is done
                // for them here.
                case REQ_TYPE.EVENT_STREAM:
                    if (resObj.m_nResCode == RES_CODE.RES_SUCCESS)
                    {
                        if (resObj.m_lstData.Count > 0)
                        {
                            CommonLib.Control.MediaReq pReq = resObj.m_lstData[0] as CommonLib.Control.MediaReq;

                            if (pReq != null && m_dicRenderers.ContainsKey(pReq.m_nMediaID))
                            {
                                KeyValuePair<string, D2dSwapRender> kv = m_dicRenderers[pReq.m_nMediaID];
                                D2dSwapRender render = kv.Value;
                                if (render != null && !render.IsDisposed)
                                {
                                    render.OnResponse(resObj);
                                }
                            }
                        }
                    }
                    break;
                // A channel mask is passed to every live renderer whose camera uuid matches, since
                // several renderers can show the same camera.
                case REQ_TYPE.GET_CHANNEL_MASK:
                    if (resObj.m_nResCode == RES_CODE.RES_SUCCESS && resObj.m_lstData.Count > 0)
                    {
                        CameraMask mask = resObj.m_lstData[0] as CameraMask;
                        if (mask != null)
                        {
                            foreach (var item in m_dicRenderers)
                            {
                                if (item.Value.Value != null && !item.Value.Value.IsDisposed)
                                {
                                    if (item.Value.Value.nCamUID == mask.Uuid)
                                    {
                                        item.Value.Value.OnResponse(resObj);
                                    }
                                }
                            }
                        }
                    }
                    break;
                // This response is handled as a show-viewer result by Res_ShowViewer.
                case REQ_TYPE.M_REFRESH_ROOM:
                    Res_ShowViewer(resObj);
                    break;
                case REQ_TYPE.LOGOUT:
                    // The menu update is marshalled to the UI thread when the response arrives off
                    // it.
                    Action<RequestObj> showLoggedOut = (res) =>
                    {
                        PluginUpperMenu.Login_ID.Visible = false;
                        PluginUpperMenu.LogOut.Text = "로그인";
                        CommonMenu.OnResponse(res);
                    };
                    if (this.InvokeRequired)
                    {
                        this.Invoke(showLoggedOut, resObj);
                    }
                    else
                    {
                        showLoggedOut(resObj);
                    }
                    
                    break;
                // Any GET_THUMBNAIL response clears the pending id, even one without a Thumbnail,
                // so RequestThumbnail can be called again.
                case REQ_TYPE.GET_THUMBNAIL:
                    if (resObj.m_lstData.Count > 0)
                    {
                        Thumbnail thumbnail = resObj.m_lstData[0] as Thumbnail;
                        if (thumbnail != null)
                        {
                            ThumbnailImage = thumbnail;
                        }
                    }

                    ThumbnailRequestSequenceID = 0;
                    break;
                default:
                    break;
            }

            return 0;
        }

        EventObj GetTempEventObj(EventObj orgEvtObj, EVENT_TYPE evtType, Guid UID)
        {
            EventObj tmpEvtObj = new EventObj();

            tmpEvtObj.m_nCommand = evtType;
            tmpEvtObj.m_Uuid = UID;

            for (int j = 0; j < orgEvtObj.m_lstData.Count; j++)
            {
                if (orgEvtObj.m_lstData[j].GetType() == typeof(EventActionInfo))
                {
                    tmpEvtObj.m_lstData.Add(((EventActionInfo)orgEvtObj.m_lstData[j]).m_MetaInfo.m_Log);
                }
                else
                {
                    tmpEvtObj.m_lstData.Add(orgEvtObj.m_lstData[j]);
                }
            }

            return tmpEvtObj;
        } // end of function GetTempEventObj

        /// <summary>
        /// Fixes the device-tree pane at 251 pixels when the control is first created.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            this.TreePluginSplitter.SplitterDistance = 251; // 감이 시작될 수 있는 최소 위치 부터 총 길이 까지 사용할 수 있다.
        }

        /// <summary>
        /// Starts the message thread, then brings up the plugin framework. The plugin list and
        /// saved tabs are set up only when that succeeds, while the device-tree request is sent
        /// either way. Exceptions are logged and 0 is returned regardless.
        /// </summary>
        public override int StartService()
        {
            try
            {
                m_nStatus = SERVICE_STATUS.START_EXECUTED;
                this.StartMsgThread();

                m_bPluginFrameworkLoaded = this.InitPluginFramework();
                if (this.m_bPluginFrameworkLoaded)
                {
                    this.SetPluginList();
                    RunLastOpenedPlugins();
                }

                RequestObj ReqObj = new RequestObj();
                ReqObj.m_nCommand = REQ_TYPE.GET_DEVICE_TREE_LIST;
                ReqObj.m_nSubCommand = SUB_REQ_TYPE.DEFAULT;
                Request(ref ReqObj);

            }
            catch (Exception e)
            {
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, "[PluginMan]Exception in StartService");
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, e.Message);
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, e.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// Reopens plugins whose TabOrder is above -1 in ascending order, so tabs return in their
        /// saved order, then selects the flagged tab. Example: A=1, B=-1, C=0 sort to B, C, A; C
        /// then A are started and B is skipped.
        /// </summary>
        private void RunLastOpenedPlugins()
        {
            string selectedPluginPath = string.Empty;

            var plugins = m_pluginRegistry.GetRegisteredPluginMetas().OrderBy(meta => meta.TabOrder);
            foreach (var plugin in plugins)
            {
                if (plugin.TabOrder > -1)
                {
                    StartPlugin(plugin.Path);
                }

                // If more than one meta is flagged Selected, the last one in sorted order wins.
                if(plugin.Selected)
                {
                    selectedPluginPath =  plugin.Path;
                }
            }

            // Select one
            if(selectedPluginPath != string.Empty)
            {
                var selectedPlugin = m_dicTabPage.FirstOrDefault((pair) =>
                {
                    return pair.Value.Path == selectedPluginPath;
                });

                // Relies on the TabPage's Tag holding an int id that PluginTab uses as its item
                // id.
                PluginTab.SelectedItemId = (int)selectedPlugin.Key.Tag;
            }
        }

        /// <summary>
        /// The order matters. Composition fills the imported services; InitializeRuntimeServices
        /// then uses the registry and those services; LoadPlugins extends m_composer. Returns false
        /// if composition fails or any step throws.
        /// </summary>
        bool InitPluginFramework()
        {
            try
            {
                if (ComposePluginSDKRuntime())
                {
                    InitializeRuntimeServices();
                    LoadPlugins();
                    return true;
                }
            }
            catch (Exception e)
            {
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, "[PLUGINMAN] Exception in InitPluginFramework.");
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, e.Message);
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, e.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Converts the dragged device-tree item to the SDK unit type, so drop targets receive that
        /// shared type. DoDragDrop blocks until the drag ends, so the log line follows the drop.
        /// </summary>
        public void OnDeviceTreeDrag(BaseObj unitInfo)
        {
            SsmUnit sharedUnit = modelAdapter.GetSsmUnit(unitInfo);

            DoDragDrop(sharedUnit, DragDropEffects.Copy);

            LogManager.OutputDebugString(9, SUB_LOG_TYPE.DEBUG, "[PluginViewer] Device Tree Drag Executed!!");
        }

        /// <summary>
        /// Builds the composer from the calling assembly plus the SDK runtime and SDK folders under
        /// the application base directory, then satisfies this form's imports. Any exception is
        /// logged and returns false, so InitPluginFramework skips the remaining steps.
        /// </summary>
        bool ComposePluginSDKRuntime()
        {
            try
            {
                string currentPath = AppDomain.CurrentDomain.BaseDirectory;
                string sdkRuntimePath = Path.Combine(currentPath, PluginSDKConstants.SDK_RUNTIME_FOLDER);
                string sdkPath = Path.Combine(currentPath, PluginSDKConstants.SDK_FOLDER);
            
                m_composer = new Stw.Ssm.Runtime.Util.Composition.Composer();
                // CodeBase is the calling assembly's location as a URI string.
                m_composer.AddAssembly(Assembly.GetCallingAssembly().CodeBase);
                m_composer.AddDirectory(sdkRuntimePath, true);
                m_composer.AddDirectory(sdkPath, true);

                m_composer.Compose(this);
            }
            catch (Exception e)
            {
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, "[PLUGINMAN] Exception logging from ComposePluginSDKRuntime. \n\n");
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, e.Message);
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The registry must load its stored metadata before LoadPlugins compares it with the
        /// plugins the manager reports.
        /// </summary>
        void InitializeRuntimeServices()
        {
            // Load plugin metadata
            m_pluginRegistry.LoadPluginMetadata();
            InitDataCenter();
            InitMediaService();
        }

        /// <summary>
        /// Only the concrete ConsoleDataService accepts the data center; any other implementation
        /// is left as it is.
        /// </summary>
        private void InitDataCenter()
        {
            if (m_consoleDataService != null && m_consoleDataService is ConsoleDataService)
            {
                (m_consoleDataService as ConsoleDataService).SetUnitCenter(m_dataCenter);
            }
        }

        /// <summary>
        /// Only the concrete ConsoleMediaService is handed this form; any other implementation is
        /// left as it is.
        /// </summary>
        private void InitMediaService()
        {
            if (m_consoleMediaService != null && m_consoleMediaService is ConsoleMediaService)
            {
                (m_consoleMediaService as ConsoleMediaService).SetPluginViewForm(this);
            }
        }

        /// <summary>
        /// Validates the request, then sends SET_STREAM_PTZ. Returns E_UNIT_NOT_EXIST if the camera
        /// or its recorder parent is missing. Returns E_UNIT_FORBID_TO_CONTROL_PTZ if the camera
        /// lacks the PTZ capability bit, is not one of the two network sub-types, has PTZ support
        /// NOT_SUPPORTED, or the recorder is not connected; the same happens if the user group
        /// lacks CAM_POSITION_CONTROL. Success only means the request was sent.
        /// </summary>
        public CommonLib.RES_CODE PerformPtzAction(Guid cameraId, CommonLib.PTZ_COMMAND command, CommonLib.PTZ_ACTION action, int param)
        {
            CommonLib.RES_CODE res = CommonLib.RES_CODE.RES_SUCCESS;
            CommonLib.Channels.Camera camera = m_dataCenter.GetChannel(cameraId) as CommonLib.Channels.Camera;
            CommonLib.Channels.Recorder rec = m_dataCenter.GetParentChannel(cameraId) as CommonLib.Channels.Recorder;
            if (camera == null || rec == null)
            {
                res = CommonLib.RES_CODE.E_UNIT_NOT_EXIST;
            }
            else if (((camera.Capability & (Int64)CommonLib.Capablilty.CAPABLITY_PTZ_CONTROL) != (Int64)CommonLib.Capablilty.CAPABLITY_PTZ_CONTROL) ||
                ((camera.ChannelSubType != CommonLib.Channels.CHANNEL_SUB_TYPE.NETWORK_POLARIS_PLATFORM &&
                  camera.ChannelSubType != CommonLib.Channels.CHANNEL_SUB_TYPE.NETWORK_DRECT_COMM) ||
                  camera.m_nPtzCap == PTZ_CAP_TYPE.NOT_SUPPORTED ||
                  (((m_dataCenter.GetConfig(m_dataCenter.UserGroupUuid) as UserGroup).m_nPermission &
                   CommonLib.Channels.UserGroup.PermissionType.CAM_POSITION_CONTROL) != CommonLib.Channels.UserGroup.PermissionType.CAM_POSITION_CONTROL) ||
                  ((rec.Status & (Int64)CommonLib.Device_Status.DEVICE_STATUS_CONNECTED) != (Int64)CommonLib.Device_Status.DEVICE_STATUS_CONNECTED)))
            {
                res = CommonLib.RES_CODE.E_UNIT_FORBID_TO_CONTROL_PTZ;
            }
            else
            {
                CommonLib.Control.PtzCtrl ptz_ctrl = new CommonLib.Control.PtzCtrl();
                ptz_ctrl.ParentUuid = rec.Uuid;
                ptz_ctrl.Uuid = cameraId;
                ptz_ctrl.m_nCommand = command;
                ptz_ctrl.m_nAction = action;
                // param is the move speed for MOVE and the preset index for PRESET; other commands
                // ignore it.
                if (command == CommonLib.PTZ_COMMAND.MOVE)
                {
                    ptz_ctrl.m_nSpeed = param;
                }
                else if (command == CommonLib.PTZ_COMMAND.PRESET)
                {
                    CommonLib.Control.PtzCtrl.ListItem item = new CommonLib.Control.PtzCtrl.ListItem();
                    // A negative preset is rejected before the cast to uint, where -1 would
                    // otherwise become 4294967295.
                    if (param < 0)
                    {
                        return CommonLib.RES_CODE.E_INVALID_MSG;
                    }

                    item.m_nIndex = (uint)param;
                    ptz_ctrl.m_lstItem.Add(item);

                }

                CommonLib.RequestObj req_obj = new CommonLib.RequestObj(CommonLib.REQ_TYPE.SET_STREAM_PTZ);
                req_obj.m_lstData.Add(ptz_ctrl);
                Request(ref req_obj);                
            }

            return res;
        }

        /// <summary>
        /// Requests a master-context stream of the camera in high or low profile and returns its
        /// media id for later use with CloseVideo. Returns 0 if an exception is thrown.
        /// </summary>
        public uint ShowVideo(Guid cameraId, bool isHighProfile, string pluginPath)
        {
            try
            {
                CommonLib.Control.MediaReq medReq = new CommonLib.Control.MediaReq();
                medReq.Uuid = cameraId;
                medReq.ParentUuid = m_dataCenter.GetParentUuid(cameraId);

                medReq.m_nProfileType = isHighProfile ? PROFILE_TYPE.HIGH_PROFILE : PROFILE_TYPE.LOW_PROFILE;
                medReq.m_nStreamType = STREAM_TYPE.MASTER_CONTEXT;
                RequestObj procReq = new RequestObj(REQ_TYPE.EVENT_STREAM);
                procReq.m_lstData.Add(medReq);

                KeyValuePair<string, Guid> openCamPair = new KeyValuePair<string, Guid>(pluginPath, cameraId);

                // m_nMediaID is never set in this method, so the id stored and returned is
                // whatever medReq holds after Request returns.
                this.Request(ref procReq);

                // Dictionary.Add throws for an id already present. The catch then returns 0,
                // although the stream request has already been sent.
                m_dicMediaOpenCams.Add(medReq.m_nMediaID, openCamPair);

                return medReq.m_nMediaID;
            }
            catch (Exception e)
            {
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, "[PLUGINMAN]Exception in show Video");
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, e.Message);
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Shows the camera on the extension's rendering control: a renderer is made there, the stream
        /// is opened as the overload above opens it, and the renderer is kept under the same media id.
        /// </summary>
        public uint ShowVideo(IntPtr pRenderingControl, Guid cameraId, bool isHighProfile, string pluginPath)
        {
            try
            {
                // The renderer is stored with the plugin path, so closing that plugin's tab or
                // hiding the viewer disposes it.
                D2dSwapRender render = new D2dSwapRender(pRenderingControl, cameraId);
                uint mediaId = ShowVideo(cameraId, isHighProfile, pluginPath);
                m_dicRenderers.Add(mediaId, new KeyValuePair<string, D2dSwapRender>(pluginPath, render));

                return mediaId;
            }
            catch (Exception e)
            {
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, "[PLUGINMAN]Exception in show Video");
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, e.Message);
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Passes media to the plugin manager together with the owning plugin path, but only for
        /// successful results whose media id is open. Unknown ids are dropped.
        /// </summary>
        public override int OnMedia(MediaObj medObj)
        {
            if (this.Disposing || this.IsDisposed)
            {
                return 0;
            }

            if (medObj.m_nResCode == RES_CODE.RES_SUCCESS)
            {
                if (m_dicMediaOpenCams.ContainsKey(medObj.m_nMediaID))
                {
                    m_pluginManager.OnMediaReceived(medObj, m_dicMediaOpenCams[medObj.m_nMediaID].Key);
                }
            }
            return 0;
        }


        /// <summary>
        /// Checks the media id against both maps. If a renderer is registered, it is closed,
        /// released, disposed and removed. Otherwise, if the id is an open stream,
        /// EVENT_STREAM_STOP is sent and the id forgotten. Any other id gives E_UNIT_NOT_EXIST, and
        /// an exception gives E_UNIT_INTERNAL_ERRORS.
        /// </summary>
        public CommonLib.RES_CODE CloseVideo(uint mediaId)
        {
            CommonLib.RES_CODE code;
            try
            {
                if (m_dicRenderers.ContainsKey(mediaId))
                {
                    D2dSwapRender render = m_dicRenderers[mediaId].Value;
                    if (render != null && !render.IsDisposed)
                    {
                        render.MediaClose();
                        render.Release();
                        render.Dispose();
                    }
                    m_dicRenderers.Remove(mediaId);

                    code = CommonLib.RES_CODE.RES_SUCCESS;
                }
                else if (m_dicMediaOpenCams.ContainsKey(mediaId))
                {
                    Guid camId = m_dicMediaOpenCams[mediaId].Value;
                    CommonLib.Control.MediaReq mediaReq = new CommonLib.Control.MediaReq();
                    mediaReq.Uuid = camId;
                    mediaReq.ParentUuid = m_dataCenter.GetParentUuid(camId);
                    mediaReq.m_nMediaID = mediaId;

                    RequestObj resReqObj = new RequestObj(REQ_TYPE.EVENT_STREAM_STOP);
                    resReqObj.m_lstData.Add(mediaReq);
                    Request(ref resReqObj);
                    m_dicMediaOpenCams.Remove(mediaId);                

                    code = CommonLib.RES_CODE.RES_SUCCESS;
                }
                else
                {
                    code = CommonLib.RES_CODE.E_UNIT_NOT_EXIST;
                }
            }
            catch (Exception e)
            {
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, "[PLUGINMAN]Exception in close Video");
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, e.Message);
                LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, e.StackTrace);
                code = CommonLib.RES_CODE.E_UNIT_INTERNAL_ERRORS;
            }

            return code;
        }

        /// <summary>
        /// Adds the plugin folder to the composer that was already built, then syncs the registry
        /// with the plugins the manager reports.
        /// </summary>
        void LoadPlugins()
        {
            string currentPath = AppDomain.CurrentDomain.BaseDirectory;
            string pluginPath = Path.Combine(currentPath, PluginSDKConstants.PLUGIN_FOLDER);

            m_composer.AddDirectory(pluginPath, true);

            RefreshPluginMetadata();
        }

        /// <summary>
        /// Runs a two-way sync. Reported paths with no registered meta get a blank meta stamped
        /// with the current time. Metas whose path is no longer reported are unregistered. Example:
        /// reported {A, B}, registered {B, C}: A is registered, C is unregistered, and B keeps its
        /// settings.
        /// </summary>
        void RefreshPluginMetadata()
        {
            var pluginPaths = m_pluginManager.GetPluginPaths();
            var prevPluginMetas = m_pluginRegistry.GetRegisteredPluginMetas().ToList();

            var newPlugins = pluginPaths.FindAll((path) =>
            {
                // Cannot find, new
                return prevPluginMetas.Exists((meta) =>
                {
                    return meta.Path == path;
                }) == false;
            });

            foreach (string plugin in newPlugins)
            {
                var descriptor = m_pluginManager.GetDescriptor(plugin);
                PluginMetadata pluginMeta = new PluginMetadata();
                pluginMeta.Path = plugin;
                pluginMeta.RegisteredDate = DateTime.Now;
                pluginMeta.ID = string.Empty;
                pluginMeta.Password = string.Empty;
                pluginMeta.IP = string.Empty;
                pluginMeta.Port = string.Empty;
                pluginMeta.CustomizingText = string.Empty;
                // TabOrder -1 keeps a new plugin closed at the next start-up until the user opens
                // it.
                pluginMeta.TabOrder = -1;
                pluginMeta.Selected = false;

                m_pluginRegistry.RegisterPluginMeta(pluginMeta);
            }

            var removedPlugins = prevPluginMetas.FindAll((meta) =>
            {
                return pluginPaths.Exists((path) =>
                {
                    return path == meta.Path;
                }) == false;
            });
            foreach (var plugin in removedPlugins)
            {
                m_pluginRegistry.UnRegisterPluginMeta(plugin.Path);
            }

        }

        /// <summary>
        /// Adds each plugin to the menu by descriptor name and path. The last argument is true only
        /// for the final entry; with three plugins, only i = 2 passes true.
        /// </summary>
        private void SetPluginList()
        {
            List<string> pluginPaths = m_pluginManager.GetPluginPaths();
            for (int i = 0; i < pluginPaths.Count; i++)
            {
                string pluginPath = pluginPaths[i];
                var descriptor = m_pluginManager.GetDescriptor(pluginPath);
                CommonMenu.AddPluginList(descriptor.Name, pluginPath, (i + 1) == pluginPaths.Count);
            }
        }

        /// <summary>
        /// Every request from this form is sent to the BASE_MAIN manager.
        /// </summary>
        public override int Request(ref RequestObj ReqObj)
        {
            return this.RequestEx(ref ReqObj, MAN_TYPE.BASE_MAIN);
        }

        /// <summary>
        /// Returns -1 without sending when no input is registered for the destination manager.
        /// Otherwise it pushes this form's manager type onto the request before passing it on.
        /// </summary>
        public override int RequestEx(ref RequestObj ReqObj, MAN_TYPE nDestManType)
        {
            CommonLib.IManager.IManInput pInInfo = null;
            if ((pInInfo = this.GetInput(nDestManType)) == null)
                return -1;
            ReqObj.PushRequestor(this.m_nManType);

            return pInInfo.Request(ref ReqObj);
        }

        /// <summary>
        /// Allows one pending thumbnail request at a time. Checks run in order: recorder exists,
        /// recorder type, nothing pending (else E_RETRY), UTC time (else E_INVALID_MSG). It then
        /// sends GET_THUMBNAIL with the time converted by CommUtil and cast to uint.
        /// </summary>
        public CommonLib.RES_CODE RequestThumbnail(Guid cameraUID, DateTime time)
        {
            Recorder recorder = this.m_dataCenter.GetParentChannel(cameraUID) as Recorder;
            if (recorder == null)
            {
                return CommonLib.RES_CODE.E_UNIT_NOT_EXIST;
            }

            if (recorder.RecorderType != CommonLib.Channels.RECORDER_TYPE.POLARIS_DREC)
            {
                return CommonLib.RES_CODE.E_UNIT_NOT_SUPPORT_RECORDING_TYPE;
            }

            if (this.ThumbnailRequestSequenceID != 0)
            {
                return RES_CODE.E_RETRY;
            }

            if (time.Kind != DateTimeKind.Utc)
            {
                return RES_CODE.E_INVALID_MSG;
            } 

            Thumbnail thumbnail = new CommonLib.Control.Thumbnail();
            thumbnail.ParentUuid = recorder.Uuid;
            thumbnail.Uuid = cameraUID;
            thumbnail.m_nUTC = (uint)CommUtil.ConvertDateTimeToTimeT(time);

            RequestObj procReq = new RequestObj(CommonLib.REQ_TYPE.GET_THUMBNAIL);
            procReq.m_lstData.Add(thumbnail);
            this.Request(ref procReq);
            // If Request leaves m_nSeqID at 0, no request counts as pending and RequestThumbnail
            // can be called again at once.
            this.ThumbnailRequestSequenceID = procReq.m_nSeqID;

            return RES_CODE.RES_SUCCESS;
        }

        /// <summary>
        /// Polling counterpart of RequestThumbnail. Returns E_RETRY while a request is pending,
        /// E_NETWORK_RECEIVE_FAIL if no image has ever arrived, and otherwise the last image with
        /// its camera and UTC time. On failure the outputs are an empty guid, the local current
        /// time and an empty array.
        /// </summary>
        public RES_CODE GetThumbnailImage(out Guid cameraID, out DateTime thumbnailTime, out byte[] thumbnailImage)
        {
            cameraID = Guid.Empty;
            thumbnailTime = DateTime.Now;
            thumbnailImage = new byte[0];

            if (this.ThumbnailRequestSequenceID != 0)
            {
                return RES_CODE.E_RETRY;
            }

            if (this.ThumbnailImage == null)
            {
                return RES_CODE.E_NETWORK_RECEIVE_FAIL;
            }

            cameraID = this.ThumbnailImage.Uuid;
            thumbnailTime = CommUtil.ConvertTimeTToDateTime(this.ThumbnailImage.m_nUTC, DateTimeKind.Utc);
            thumbnailImage = this.ThumbnailImage.m_btImage;

            return RES_CODE.RES_SUCCESS;
        }

        /// <summary>
        /// The form and upper-menu handlers are unhooked only when disposing with a non-null
        /// components container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                this.FormClosing -= PluginViewForm_FormClosing;
                PluginUpperMenu.ControlEvent -= PluginUpperMenu_ControlEvent;
                PluginUpperMenu.UiLockEvent -= PluginUpperMenu_UiLockEvent;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the header, the upper menu panel, and a splitter with the device and plugin menu
        /// on the left and the plugin tabs on the right. Layout stays suspended until all controls
        /// are added. PluginTab is set not to dispose its child controls, and its inner
        /// TabControl's add and remove events drive m_dicTabPage.
        /// </summary>
        private void InitializeComponent()
        {
            this.TreePluginSplitter = new System.Windows.Forms.SplitContainer();
            this.CommonMenu = new CommonModuleLib.MenuComponent(MAN_TYPE.MISMATCH_PLUGIN_VWR);
            this.PluginTab = new Rensato.Ssm.Ui.Controls.ChromeTabControl();
            this.FormUpper = new System.Windows.Forms.Panel();
            this.PluginUpperMenu = new CommonMenuControlLib.CommonUpperViewMenu();
            this.FormHeader.SuspendLayout();
            this.FormBody.SuspendLayout();
            this.FormUpper.SuspendLayout();
            this.TreePluginSplitter.Panel1.SuspendLayout();
            this.TreePluginSplitter.Panel2.SuspendLayout();
            this.TreePluginSplitter.SuspendLayout();
            this.SuspendLayout();
            // 
            // FormHeader
            // 
            this.FormHeader.BackColor = System.Drawing.Color.Transparent;
            this.FormHeader.BackgroundImage = DllPluginViewMan.Properties.Resources.top_window_bg;
            this.FormHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.FormHeader.Location = new System.Drawing.Point(0, 0);
            this.FormHeader.Size = new System.Drawing.Size(1152, 29);
            // 
            // FormBody
            // 
            this.FormBody.Location = new System.Drawing.Point(0, 29);
            this.FormBody.Size = new System.Drawing.Size(1152, 315);
            this.FormBody.Margin = new System.Windows.Forms.Padding(0);
            this.FormBody.Padding = new System.Windows.Forms.Padding(12, 38, 12, 12);
            this.FormBody.ForeColor = System.Drawing.Color.FromArgb(56, 56, 56);
            // 
            // CloseButton, MaximizeButton, RestoreButton, MinimizeButton
            // 
            this.CloseButton.Location = new System.Drawing.Point(448, 5);
            this.MaximizeButton.Location = new System.Drawing.Point(427, 5);
            this.RestoreButton.Location = new System.Drawing.Point(427, 5);
            this.MinimizeButton.Location = new System.Drawing.Point(406, 5);
            // 
            // TreePluginSplitter
            // 
            this.TreePluginSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TreePluginSplitter.BackColor = System.Drawing.Color.FromArgb(39, 39, 39);
            this.TreePluginSplitter.ForeColor = System.Drawing.Color.Transparent;
            this.TreePluginSplitter.Name = "m_treePluginSplitter";
            this.TreePluginSplitter.TabIndex = 0;
            this.FormBody.Controls.Add(this.TreePluginSplitter);
            // 
            // FormUpper
            // 
            this.FormUpper.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.FormUpper.BackgroundImage = DllPluginViewMan.Properties.Resources.top_header_bg;
            this.FormUpper.Location = new System.Drawing.Point(0, 29);
            this.FormUpper.Name = "FormUpper";
            this.FormUpper.Size = new System.Drawing.Size(1152, 38);
            this.FormUpper.TabIndex = 3;
            // 
            // CommonMenu
            // 
            this.CommonMenu.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.CommonMenu.Location = new System.Drawing.Point(0, 0);
            this.CommonMenu.Name = "m_commonMenu";
            this.CommonMenu.TabIndex = 6;
            this.TreePluginSplitter.Panel1.Controls.Add(this.CommonMenu);
            // 
            // PluginUpperMenu
            // 
            this.PluginUpperMenu.BackColor = System.Drawing.Color.Transparent;
            this.PluginUpperMenu.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.PluginUpperMenu.Dock = System.Windows.Forms.DockStyle.Top;
            this.PluginUpperMenu.Location = new System.Drawing.Point(0, 0);
            this.PluginUpperMenu.Margin = new System.Windows.Forms.Padding(0);
            this.PluginUpperMenu.Name = "PluginUpperMenu";
            this.PluginUpperMenu.Size = new System.Drawing.Size(1152, 38);
            this.PluginUpperMenu.TabIndex = 1;
            this.FormUpper.Controls.Add(this.PluginUpperMenu);
            // 
            // PluginTab
            // 
            this.PluginTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PluginTab.Name = "PluginTab";
            this.PluginTab.TabIndex = 10;
            this.PluginTab.TabControl.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.PluginTab_ControlAdded);
            this.PluginTab.TabControl.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.PluginTab_ControlRemoved);
            this.PluginTab.Font = new System.Drawing.Font(CommonLib.CommUtil.GetDefaultFont(), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PluginTab.TabButtonHeight = 20;
            this.PluginTab.DisposeChildControls = false;
            this.PluginTab.Paint += new System.Windows.Forms.PaintEventHandler(this.PluginTab_Paint);
            this.PluginTab.BackColor = System.Drawing.Color.FromArgb(20, 20, 20);
            this.PluginTab.UseFlyOut = false;
            this.PluginTab.ShowAddButton = false;
            this.TreePluginSplitter.Panel2.Controls.Add(this.PluginTab);
            // 
            // PluginViewForm
            // 
            this.Icon = DllPluginViewMan.Properties.Resources.iPOLiS;
            this.BackColor = System.Drawing.Color.FromArgb(56, 56, 56);
            this.ClientSize = new System.Drawing.Size(1152, 864);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(1);
            this.MaximizeButtonImageSet = DllPluginViewMan.Properties.Resources.window_max;
            this.MinimizeButtonImageSet = DllPluginViewMan.Properties.Resources.window_mini;
            this.RestoreButtonImageSet = DllPluginViewMan.Properties.Resources.window_max;
            this.CloseButtonImageSet = DllPluginViewMan.Properties.Resources.window_close;
            this.MinimumSize = new System.Drawing.Size(1152, 864);
            this.SizeChangeMode = true;
            this.Controls.Add(this.FormUpper);
            this.Controls.SetChildIndex(this.FormBody, 0);
            this.Controls.SetChildIndex(this.FormUpper, 0);
            this.Controls.SetChildIndex(this.FormHeader, 0);
            this.Name = "PluginViewForm";
            this.Text = "PluginViewForm";
            this.FormHeader.ResumeLayout(false);
            this.FormUpper.ResumeLayout(false);
            this.FormBody.ResumeLayout(false);
            this.TreePluginSplitter.Panel1.ResumeLayout(false);
            this.TreePluginSplitter.Panel2.ResumeLayout(false);
            this.TreePluginSplitter.Panel1.PerformLayout();
            this.TreePluginSplitter.Panel2.PerformLayout();
            this.TreePluginSplitter.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
} // end of ns DllPluginViewMan
