// Stand-in for the console's CommonCustomControlLib and CommonMessageForms: the borderless docking form,
// the dialog base, and the custom text box, button, IP box and list views. Looks are plain WinForms.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonLib;

namespace CommonCustomControlLib
{
    /// <summary>
    /// A borderless manager window: a header (dragged to move the window) with its own window buttons,
    /// and a body.
    /// </summary>
    public class DockingCustomForm : BaseFormMan
    {
        protected Panel FormHeader = new Panel() { Name = "FormHeader" };
        protected Panel FormBody = new Panel() { Name = "FormBody" };
        protected Button CloseButton = new Button() { Name = "CloseButton", Size = new Size(19, 19) };
        protected Button MaximizeButton = new Button() { Name = "MaximizeButton", Size = new Size(19, 19) };
        protected Button RestoreButton = new Button() { Name = "RestoreButton", Size = new Size(19, 19), Visible = false };
        protected Button MinimizeButton = new Button() { Name = "MinimizeButton", Size = new Size(19, 19) };
        private Point m_ptDragStart;

        public DockingCustomForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            foreach (Button button in new[] { CloseButton, MaximizeButton, RestoreButton, MinimizeButton })
            {
                button.FlatStyle = FlatStyle.Flat;
                button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                FormHeader.Controls.Add(button);
            }
            CloseButton.Click += (s, e) => Close();
            MaximizeButton.Click += (s, e) => WindowState = FormWindowState.Maximized;
            RestoreButton.Click += (s, e) => WindowState = FormWindowState.Normal;
            MinimizeButton.Click += (s, e) => WindowState = FormWindowState.Minimized;
            FormHeader.MouseDown += (s, e) => m_ptDragStart = e.Location;
            FormHeader.MouseMove += (s, e) =>
            {
                if (e.Button == MouseButtons.Left && WindowState == FormWindowState.Normal)
                {
                    Location = new Point(Location.X + e.X - m_ptDragStart.X, Location.Y + e.Y - m_ptDragStart.Y);
                }
            };
            Controls.Add(FormBody);
            Controls.Add(FormHeader);
        }

        public Image CloseButtonImageSet { get { return CloseButton.Image; } set { CloseButton.Image = value; } }
        public Image MaximizeButtonImageSet { get { return MaximizeButton.Image; } set { MaximizeButton.Image = value; } }
        public Image RestoreButtonImageSet { get { return RestoreButton.Image; } set { RestoreButton.Image = value; } }
        public Image MinimizeButtonImageSet { get { return MinimizeButton.Image; } set { MinimizeButton.Image = value; } }

        /// <summary>
        /// Whether the user may resize the window: a borderless window gets a sizing grip.
        /// </summary>
        public bool SizeChangeMode
        {
            get { return SizeGripStyle == SizeGripStyle.Show; }
            set { SizeGripStyle = value ? SizeGripStyle.Show : SizeGripStyle.Hide; }
        }

        /// <summary>
        /// The body fills what the header leaves.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            FormBody.SetBounds(0, FormHeader.Bottom, ClientSize.Width, ClientSize.Height - FormHeader.Bottom);
        }

        /// <summary>
        /// The body is laid out before the form's own start-up code sizes what it holds.
        /// </summary>
        protected override void OnCreateControl()
        {
            PerformLayout();
            base.OnCreateControl();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            MaximizeButton.Visible = WindowState != FormWindowState.Maximized;
            RestoreButton.Visible = !MaximizeButton.Visible;
        }
    }

    /// <summary>
    /// A text box that keeps to its settings: digits only, upper case only, or only the characters
    /// of CharacterSet.
    /// </summary>
    public class CustomTextBoxEx : TextBox
    {
        private bool m_bDigitOnly = false;
        private string m_strCharacterSet = "";

        public bool MultiLine { get { return Multiline; } set { Multiline = value; } }
        public bool UpperCaseOnly
        {
            get { return CharacterCasing == CharacterCasing.Upper; }
            set { CharacterCasing = value ? CharacterCasing.Upper : CharacterCasing.Normal; }
        }
        public bool DigitOnly { get { return m_bDigitOnly; } set { m_bDigitOnly = value; Filter(); } }
        public string CharacterSet { get { return m_strCharacterSet; } set { m_strCharacterSet = value ?? ""; Filter(); } }
        public bool AutoScroll
        {
            get { return ScrollBars != ScrollBars.None; }
            set { ScrollBars = value ? ScrollBars.Vertical : ScrollBars.None; }
        }
        public byte BackAlpha { get; set; }
        public int HorizontalMargin { get; set; }
        public int Style { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            Filter();
            base.OnTextChanged(e);
        }

        private bool Allowed(char c)
        {
            return (!m_bDigitOnly || char.IsDigit(c)) && (m_strCharacterSet.Length == 0 || m_strCharacterSet.IndexOf(c) >= 0);
        }

        private void Filter()
        {
            string text = new string(Text.Where(Allowed).ToArray());
            if (text != Text)
            {
                Text = text;
                SelectionStart = text.Length;
            }
        }
    }

    public class CustomTextButtonEx : Button
    {
        public int ButtonState { get; set; }
        public bool ButtonToggled { get; set; }
        public bool ManualStateChange { get; set; }
        public int Style { get; set; }
        public Rectangle TextBounds { get; set; }
        public Color TransparentColor { get; set; }
    }

    /// <summary>
    /// Four octet boxes; Text is "a.b.c.d", "..." while all are empty.
    /// </summary>
    public class CustomIPInputBoxEx : UserControl
    {
        private readonly TextBox[] m_txtOctets = new TextBox[4];

        public CustomIPInputBoxEx()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel() { Dock = DockStyle.Fill, Margin = Padding.Empty, WrapContents = false };
            for (int i = 0; i < 4; i++)
            {
                if (i > 0)
                {
                    panel.Controls.Add(new Label() { Text = ".", AutoSize = true, Margin = Padding.Empty });
                }
                TextBox octet = new TextBox() { MaxLength = 3, Width = 36, Margin = Padding.Empty, Name = "Octet" + i };
                octet.KeyPress += (s, e) => e.Handled = !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar);
                octet.TextChanged += (s, e) =>
                {
                    int value;
                    if (int.TryParse(octet.Text, out value) && value > 255)
                    {
                        octet.Text = "255";
                    }
                };
                m_txtOctets[i] = octet;
                panel.Controls.Add(octet);
            }
            Controls.Add(panel);
        }

        public override string Text
        {
            get { return string.Join(".", m_txtOctets.Select(octet => octet.Text)); }
            set
            {
                string[] parts = (value ?? "").Split('.');
                for (int i = 0; i < 4; i++)
                {
                    m_txtOctets[i].Text = i < parts.Length ? parts[i] : "";
                }
            }
        }

        public Image[] BackgroundImageSet { get; set; }
        public Color[] ForeColorSet { get; set; }
        public int Style { get; set; }
    }

    /// <summary>
    /// A one-column list whose rows carry their data in Tag; a press of any button selects the row under it.
    /// </summary>
    public class DataListView : DataGridView
    {
        public DataListView()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            ReadOnly = true;
            MultiSelect = false;
            RowHeadersVisible = false;
            ColumnHeadersVisible = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            Columns.Add("Name", "Name");
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            int row = HitTest(e.X, e.Y).RowIndex;
            if (row >= 0)
            {
                ClearSelection();
                Rows[row].Selected = true;
            }
            base.OnMouseDown(e);
        }
    }

    public class DataListViewEx : DataListView
    {
    }
}

namespace CommonMessageForms
{
    public class TitleBar : UserControl
    {
        public Label lbl_Title = new Label() { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        public Button btn_TitleClose = new Button() { Dock = DockStyle.Right, Width = 33, Text = "X", FlatStyle = FlatStyle.Flat };

        public TitleBar()
        {
            Dock = DockStyle.Top;
            Controls.Add(lbl_Title);
            Controls.Add(btn_TitleClose);
        }
    }

    /// <summary>
    /// A borderless dialog with a title bar; its close button cancels the dialog.
    /// </summary>
    public class BaseForm : Form
    {
        protected TitleBar titleBar = new TitleBar();

        public Screen ParentScreeen;

        public BaseForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            titleBar.btn_TitleClose.Click += (s, e) => DialogResult = DialogResult.Cancel;
            Controls.Add(titleBar);
        }

        public string TitleText { get { return titleBar.lbl_Title.Text; } set { titleBar.lbl_Title.Text = value; } }
    }
}
