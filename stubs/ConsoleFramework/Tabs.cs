// Stand-in for the console's Rensato.Ssm.Ui.Controls (the tab control and its stylist) and
// Direct2DScreen (the video renderer: a plain stand-in that shows which camera it renders).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;

namespace Rensato.Ssm.Ui.Controls
{
    public class ColorSet
    {
        public readonly Color[] Colors;

        public ColorSet(params Color[] colors)
        {
            Colors = colors;
        }
    }

    public interface IStylistable
    {
        void ApplyStyle(ColorSet[] colorSets);
    }

    public static class Stylist
    {
        public static void SetStyle<T>(T target, params ColorSet[] colorSets) where T : IStylistable
        {
            target.ApplyStyle(colorSets);
        }
    }

    /// <summary>
    /// Tabs that the user closes from a tab's context menu. Each page added gets a new int id in its Tag.
    /// </summary>
    public class ChromeTabControl : UserControl, IStylistable
    {
        private int m_nLastItemId = 0;

        public readonly TabControl TabControl = new TabControl() { Name = "PluginTabs", Dock = DockStyle.Fill };

        public ChromeTabControl()
        {
            ContextMenuStrip closeMenu = new ContextMenuStrip();
            closeMenu.Items.Add("Close", null, (s, e) => CloseTab(SelectedTab));
            TabControl.MouseUp += (s, e) =>
            {
                for (int i = 0; i < TabControl.TabCount; i++)
                {
                    if (TabControl.GetTabRect(i).Contains(e.Location))
                    {
                        TabControl.SelectedIndex = i;
                        if (e.Button == MouseButtons.Middle)
                        {
                            CloseTab(SelectedTab);
                        }
                        else if (e.Button == MouseButtons.Right)
                        {
                            closeMenu.Show(TabControl, e.Location);
                        }
                    }
                }
            };
            TabControl.ControlAdded += (s, e) => e.Control.Tag = ++m_nLastItemId;
            Controls.Add(TabControl);
        }

        public TabControl.TabPageCollection TabPages { get { return TabControl.TabPages; } }

        public TabPage SelectedTab { get { return TabControl.SelectedTab; } set { TabControl.SelectedTab = value; } }

        public List<TabPage> OrderedTabPages { get { return TabControl.TabPages.Cast<TabPage>().ToList(); } }

        public int SelectedItemId
        {
            get { return SelectedTab == null ? -1 : (int)SelectedTab.Tag; }
            set { SelectedTab = OrderedTabPages.Find(page => (int)page.Tag == value); }
        }

        public int TabButtonHeight
        {
            get { return TabControl.ItemSize.Height; }
            set { TabControl.ItemSize = new Size(TabControl.ItemSize.Width, value); }
        }

        /// <summary>
        /// Whether a closed tab's controls are disposed with it, or left for reuse.
        /// </summary>
        public bool DisposeChildControls { get; set; } = true;
        public bool UseFlyOut { get; set; }
        public bool ShowAddButton { get; set; }

        public void CloseTab(TabPage page)
        {
            if (page == null)
            {
                return;
            }
            TabPages.Remove(page);
            if (!DisposeChildControls)
            {
                page.Controls.Clear();
            }
            page.Dispose();
        }

        public void ApplyStyle(ColorSet[] colorSets)
        {
            if (colorSets.Length > 0 && colorSets[0].Colors.Length > 0)
            {
                BackColor = colorSets[0].Colors[0];
            }
            if (colorSets.Length > 1 && colorSets[1].Colors.Length > 0)
            {
                ForeColor = colorSets[1].Colors[0];
            }
        }
    }
}

namespace Direct2DScreen
{
    /// <summary>
    /// Plain stand-in for the renderer: a label on the extension's rendering control that names the
    /// camera, what its stream answered and its mask. It draws no video; renderers on one control stack.
    /// </summary>
    public class D2dSwapRender : Label
    {
        public Guid nCamUID;
        private string m_strAnswer = "";
        private string m_strMask = "";

        public D2dSwapRender(IntPtr pRenderingControl, Guid camUid)
        {
            nCamUID = camUid;
            Dock = DockStyle.Top;
            Height = 64;
            TextAlign = ContentAlignment.MiddleCenter;
            BackColor = Color.Black;
            ForeColor = Color.White;
            Text = "Rendering camera " + CameraName;
            Control.FromHandle(pRenderingControl).Controls.Add(this);
        }

        private string CameraName { get { return CameraNameOf(nCamUID); } }

        private static string CameraNameOf(Guid uuid)
        {
            BaseUnit unit = DataCenter.GetInstance().GetChannel(uuid);
            return unit == null ? uuid.ToString() : unit.Name;
        }

        /// <summary>
        /// Shows the stream's answer and, beside it, the camera's mask.
        /// </summary>
        public int OnResponse(RequestObj ResObj)
        {
            object data = ResObj.m_lstData.Count > 0 ? ResObj.m_lstData[0] : null;
            if (data is CameraMask)
            {
                m_strMask = "mask of camera " + CameraNameOf(((CameraMask)data).Uuid);
            }
            else
            {
                m_strAnswer = ResObj.m_nCommand + " " + ResObj.m_nResCode +
                    (data is MediaReq ? " (media " + ((MediaReq)data).m_nMediaID + ")" : "");
            }
            Text = "Rendering camera " + CameraName + Environment.NewLine + m_strAnswer + Environment.NewLine + m_strMask;
            return 0;
        }

        public void MediaClose()
        {
            Text = "Closed camera " + CameraName;
        }

        public void Release()
        {
            if (Parent != null)
            {
                Parent.Controls.Remove(this);
            }
        }
    }
}
