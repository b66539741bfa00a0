using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ViewerTests
{
    public class StartTests
    {
        [Fact]
        public void WindowShowsDeviceTreeFromUnitsFile()
        {
            using (Viewer viewer = new Viewer())
            {
                TreeView tree = viewer.Find<TreeView>("DeviceTree");
                Assert.Equal(new[] { "Head office", "Warehouse" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Contains("request GET_DEVICE_TREE_LIST 11 units", viewer.Requests);
            }
        }
    }
}
