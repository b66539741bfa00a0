// Stand-in for the console's CommonModuleLib (the left pane: device tree and plug-in list) and
// CommonMenuControlLib (the upper menu with its login and lock buttons).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonCustomControlLib;
using CommonLib;
using CommonLib.Channels;

namespace CommonModuleLib
{
    public class MenuComponent : UserControl
    {
        /// <summary>
        /// The list always shows at least this many rows; the rows after the plug-ins are fillers.
        /// </summary>
        private const int MIN_LIST_ROWS = 8;

        public readonly TreeView DeviceTree = new TreeView() { Dock = DockStyle.Fill, Name = "DeviceTree" };
        public readonly DataListViewEx PluginList = new DataListViewEx() { Dock = DockStyle.Bottom, Height = 200, Name = "PluginList" };

        /// <summary>
        /// A unit of the device tree is dragged.
        /// </summary>
        public event Action<BaseObj> DeviceTreeDrag;

        public MenuComponent(MAN_TYPE nManType)
        {
            Dock = DockStyle.Fill;
            DeviceTree.ItemDrag += (s, e) =>
            {
                BaseObj unit = ((TreeNode)e.Item).Tag as BaseObj;
                if (unit != null && DeviceTreeDrag != null)
                {
                    DeviceTreeDrag(unit);
                }
            };
            Controls.Add(DeviceTree);
            Controls.Add(PluginList);
        }

        /// <summary>
        /// GET_DEVICE_TREE_LIST fills the tree with the units it carries, each under its parent; LOGOUT empties it.
        /// </summary>
        public int OnResponse(RequestObj ResObj)
        {
            switch (ResObj.m_nCommand)
            {
                case REQ_TYPE.GET_DEVICE_TREE_LIST:
                    Dictionary<Guid, TreeNode> nodes = new Dictionary<Guid, TreeNode>();
                    DeviceTree.BeginUpdate();
                    DeviceTree.Nodes.Clear();
                    foreach (object data in ResObj.m_lstData)
                    {
                        BaseUnit unit = data as BaseUnit;
                        if (unit == null)
                        {
                            continue;
                        }
                        TreeNode node = new TreeNode(unit.Name) { Tag = unit, Name = unit.Uuid.ToString() };
                        TreeNode parent;
                        (nodes.TryGetValue(unit.ParentUuid, out parent) ? parent.Nodes : DeviceTree.Nodes).Add(node);
                        nodes[unit.Uuid] = node;
                    }
                    DeviceTree.ExpandAll();
                    DeviceTree.EndUpdate();
                    break;
                case REQ_TYPE.LOGOUT:
                    DeviceTree.Nodes.Clear();
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Adds a plug-in row (its path in Tag); after the last one, filler rows fill the list.
        /// </summary>
        public void AddPluginList(string name, string path, bool isLast)
        {
            int row = PluginList.Rows.Add(name);
            PluginList.Rows[row].Tag = path;
            if (isLast)
            {
                while (PluginList.Rows.Count < MIN_LIST_ROWS)
                {
                    row = PluginList.Rows.Add("");
                    PluginList.Rows[row].Tag = "Empty_Cells";
                }
                PluginList.ClearSelection();
            }
        }

        public int GetCustomListRowByPoint(int x, int y)
        {
            return PluginList.HitTest(x, y).RowIndex;
        }

        /// <summary>
        /// The context menu shown last on the list.
        /// </summary>
        public ContextMenuStrip ShownContext { get; private set; }

        public void ShowContext(ContextMenuStrip menu, int x, int y)
        {
            ShownContext = menu;
            menu.Show(PluginList, new Point(x, y));
        }
    }
}

namespace CommonMenuControlLib
{
    public class CommonUpperViewMenu : UserControl
    {
        public Button LogOut = new Button() { Name = "LogOut", Text = "Logout", Dock = DockStyle.Right, Width = 80 };
        public Label Login_ID = new Label() { Name = "Login_ID", Text = "admin", Dock = DockStyle.Right, Width = 100, TextAlign = ContentAlignment.MiddleRight };
        public Button UiLock = new Button() { Name = "UiLock", Text = "Lock", Dock = DockStyle.Right, Width = 60 };

        /// <summary>
        /// The login/logout button was clicked.
        /// </summary>
        public event EventHandler ControlEvent;

        /// <summary>
        /// The lock button was clicked.
        /// </summary>
        public event EventHandler UiLockEvent;

        public CommonUpperViewMenu()
        {
            LogOut.Click += (s, e) => ControlEvent?.Invoke(this, e);
            UiLock.Click += (s, e) => UiLockEvent?.Invoke(this, e);
            Controls.Add(Login_ID);
            Controls.Add(LogOut);
            Controls.Add(UiLock);
        }
    }
}
