using System;
using System.Windows.Forms;

namespace DllPluginViewMan.Console
{
    /// <summary>
    /// 구분줄 표시를 위한 사용자 컨트롤
    /// </summary>
    public partial class Separator : UserControl
    {
        /// <summary>
        /// 생성자
        /// </summary>
        public Separator()
        {
            // All appearance is set in the designer: a 2-pixel-high strip in the ActiveCaption
            // colour.
            InitializeComponent();
        }
    }
}
