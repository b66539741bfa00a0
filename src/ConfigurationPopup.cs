/*
 * A settings dialog that collects an ID, a password, an IP address, a port and free multi-line
 * text. Callers set captions with the Set*Text methods and initial field values with the Set*Value
 * methods, then show the form. When it is shown with ShowDialog, the OK and Cancel handlers set
 * DialogResult, which closes it and returns that result; the entered strings are then read back
 * with the Get*Value methods. Load places the dialog over the parent, or centers it on a monitor
 * captured in the constructor. Paint draws an etched divider above the buttons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CommonCustomControlLib;

namespace DllPluginViewMan
{
    /// <summary>
    /// 설정 팝업 폼
    /// </summary>
    public class ConfigurationPopup : CommonMessageForms.BaseForm
    {
        /// <summary>
        /// 자신을 호출한 폼
        /// </summary>
        private Form m_ParentForm = null;

        /// <summary>
        /// 이름 레이블
        /// </summary>
        private Label m_lblID;

        /// <summary>
        /// 비밀번호 레이블
        /// </summary>
        private Label m_lblPassword;        

        /// <summary>
        /// IP 레이블
        /// </summary>
        private Label m_lblIP;
                
        /// <summary>
        /// 이름 값
        /// </summary>
        private CustomTextBoxEx m_txtID;
        
        /// <summary>
        /// OK 버튼
        /// </summary>
        private CustomTextButtonEx m_btnOK;
        
        /// <summary>
        /// Cancel 버튼
        /// </summary>
        private CustomTextButtonEx m_btnCancel;
        
        /// <summary>
        /// 비밀번호 값
        /// </summary>
        private CustomTextBoxEx m_txtPassword;

        /// <summary>
        /// Port 값
        /// </summary>
        private CustomTextBoxEx m_txtPort;

        /// <summary>
        /// Port 레이블
        /// </summary>
        private Label m_lblPort;

        /// <summary>
        /// Customizing Text 레이블
        /// </summary>
        private Label m_lblCustomizedData;

        /// <summary>
        /// Customizing Text 값
        /// </summary>
        private CustomTextBoxEx m_txtCustomizingText;

        /// <summary>
        /// 폼의 IP 입력 상자
        /// </summary>
        private CustomIPInputBoxEx m_txtIp;

        /// <summary>
        /// The parent decides placement in Load. Its screen, or the primary screen without a parent, is
        /// captured here, before InitializeComponent, so Load can center the dialog on that monitor.
        /// </summary>
        public ConfigurationPopup(Form parentForm)
        {
            // May be null; Load checks it to choose between centering on the parent and centering
            // on a monitor.
            m_ParentForm = parentForm;         
            // Screen.FromControl picks the monitor holding the largest part of the parent. Load
            // reads this captured value later, so a parent moved to another monitor after
            // construction still uses this screen.
            this.ParentScreeen = parentForm != null ? Screen.FromControl(parentForm) : Screen.PrimaryScreen;
            InitializeComponent();

            // With the title bar close button hidden, OK and Cancel are the visible ways to end
            // the dialog with a result.
            this.titleBar.btn_TitleClose.Visible = false;
        }

        #region Control Events

        /// <summary>
        /// OK버튼 클릭시 처리
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnOK_Click(object sender, EventArgs e)
        {
            // Nothing in the fields is checked here. The caller must validate strings read through
            // the Get*Value methods after an OK result.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Cancel 버튼 클릭시 처리
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnCancel_Click(object sender, EventArgs e)
        {
            // A Cancel result tells the caller to ignore the field values, which remain readable
            // through the Get*Value methods.
            this.DialogResult = DialogResult.Cancel;
        }

        #endregion

        /// <summary>
        /// 폼의 TitleBar Text를 설정함
        /// </summary>
        /// <param name="header"></param>
        public void SetHeaderText(string header)
        {
            // Changes only the title bar caption kept by the base form, not the inputs.
            TitleText = header;
        }

        /// <summary>
        /// ID 레이블 값 설정
        /// </summary>
        /// <param name="id"></param>
        public void SetIdText(string id)
        {
            // The Set*Text methods change captions only, never entered values. The ID, password,
            // IP and port labels are AutoSize, so a longer caption grows rightward from x 13
            // toward the input boxes that start at x 84–85.
            m_lblID.Text = id;
        }

        /// <summary>
        /// Password 레이블 값 설정
        /// </summary>
        /// <param name="password"></param>
        public void SetPasswordText(string password)
        {
            m_lblPassword.Text = password;
        }        
        
        /// <summary>
        /// IP 레이블 값 설정
        /// </summary>
        /// <param name="ip"></param>
        public void SetIpText(string ip)
        {
            m_lblIP.Text = ip;
        }

        /// <summary>
        /// Port 레이블 값 설정
        /// </summary>
        /// <param name="port"></param>
        public void SetPortText(string port)
        {
            this.m_lblPort.Text = port;
        }

        /// <summary>
        /// Customizing text 레이블 값 설정
        /// </summary>
        /// <param name="customizedData"></param>
        public void SetCustomizingTextText(string customizedData)
        {
            // Unlike the other labels, this one keeps a fixed 272-pixel width with centered text,
            // so a long caption does not widen it.
            this.m_lblCustomizedData.Text = customizedData;
        }

        /// <summary>
        /// OK 버튼 Text 값 설정
        /// </summary>
        /// <param name="ok"></param>
        public void SetOkButtonText(string ok)
        {
            // The OK and Cancel captions are set in the designer to "OK" and "Cancel"; this
            // replaces that text at run time.
            m_btnOK.Text = ok;
        }

        /// <summary>
        /// Cancel 버튼 Text 값 설정
        /// </summary>
        /// <param name="cancel"></param>
        public void SetCancelButtonText(string cancel)
        {
            m_btnCancel.Text = cancel;
        }        
        
        /// <summary>
        /// 이름 값 설정
        /// </summary>
        /// <param name="id"></param>
        public void SetIdValue(string id)
        {
            // The ID and password boxes are designed with MaxLength 12, which limits what the user
            // can type into them.
            m_txtID.Text = id;
        }

        /// <summary>
        /// 비밀번호 값 설정
        /// </summary>
        /// <param name="password"></param>
        public void SetPasswordValue(string password)
        {
            // The box masks its display with the system password character, but GetPasswordValue
            // returns the plain text.
            m_txtPassword.Text = password;
        }

        /// <summary>
        /// IP 값 설정
        /// </summary>
        /// <param name="ip"></param>
        public void SetIpValue(string ip)
        {
            // The IP box starts with the designer text "..."; this replaces that text.
            m_txtIp.Text = ip;
        }

        /// <summary>
        /// Port 값 설정
        /// </summary>
        /// <param name="port"></param>
        public void SetPortValue(string port)
        {
            // The port box is designed DigitOnly with MaxLength 5. The value travels as a string
            // both ways, so callers parse it themselves.
            m_txtPort.Text = port;
        }

        /// <summary>
        /// Customizing Text 값 설정
        /// </summary>
        /// <param name="customizedData"></param>
        public void SetCustomizingTextValue(string customizedData)
        {
            // Multi-line box designed with MaxLength 1000 and AutoScroll.
            m_txtCustomizingText.Text = customizedData;
        }

        /// <summary>
        /// 이름 값을 얻어옴.
        /// </summary>
        /// <returns></returns>
        public string GetIdValue()
        {
            // Each Get*Value returns the control's text at the moment of the call, normally read
            // after ShowDialog returns.
            return m_txtID.Text;
        }

        /// <summary>
        /// 비밀번호 값을 얻어옴.
        /// </summary>
        /// <returns></returns>
        public string GetPasswordValue()
        {
            // Returns the unmasked password text.
            return m_txtPassword.Text;
        }

        /// <summary>
        /// IP 값을 얻어옴.
        /// </summary>
        /// <returns></returns>
        public string GetIpValue()
        {
            return m_txtIp.Text;
        }

        /// <summary>
        /// Port 값을 얻어옴
        /// </summary>
        /// <returns></returns>
        public string GetPortValue()
        {
            // Returns the port as a string; an empty box yields whatever empty text the control
            // holds.
            return m_txtPort.Text;
        }

        /// <summary>
        /// Customizing Text 값을 얻어옴
        /// </summary>
        /// <returns></returns>
        public string GetCustomizingTextValue()
        {
            return m_txtCustomizingText.Text;
        }

        /// <summary>
        /// PopUp Load Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigurationPopup_Load(object sender, EventArgs e)
        {
            // With no parent, the dialog is centered on the screen captured in the constructor,
            // which is the primary screen in this case.
            if (m_ParentForm == null)
                CommonLib.CommUtil.FormLocate_MonitorCenter(this, this.ParentScreeen);
            else
            {
                // A minimized window reports an off-screen location, which Windows sets to
                // -32000,-32000. Centering on those bounds would put the dialog out of view, so
                // the captured screen is used instead.
                if (m_ParentForm.WindowState == FormWindowState.Minimized)
                    CommonLib.CommUtil.FormLocate_MonitorCenter(this, this.ParentScreeen);
                else
                    CommonLib.CommUtil.SetCenterParent(this, m_ParentForm.Location.X, m_ParentForm.Location.Y, m_ParentForm.Width, m_ParentForm.Height);
            }
        }

        /// <summary>
        /// PopUp Redraw
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigurationPopup_Paint(object sender, PaintEventArgs e)
        {
            // A darker gray line with a lighter line one pixel below it gives an etched groove
            // look.
            SolidBrush brush1 = new SolidBrush(Color.FromArgb(179, 178, 178));
            Pen pen1 = new Pen(brush1);

            SolidBrush brush2 = new SolidBrush(Color.FromArgb(220, 220, 220));
            Pen pen2 = new Pen(brush2);

            // Both positions follow Height, so the divider tracks resizing. With a height of 340,
            // the lines fall at y 299 and 300, just above the buttons at y 306.
            e.Graphics.DrawLine(pen1, new Point(10, Height - 41), new Point(Width - 10, Height - 41));
            e.Graphics.DrawLine(pen2, new Point(10, Height - 40), new Point(Width - 10, Height - 40));

            // The pens and brushes are created on every paint, so they are released here to avoid
            // piling up GDI objects across repaints.
            pen1.Dispose();
            pen2.Dispose();
            brush1.Dispose();
            brush2.Dispose();
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here; the child controls are disposed
            // through base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer에서 생성된 코드-폼 초기화.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationPopup));
            this.m_lblID = new System.Windows.Forms.Label();
            this.m_lblPassword = new System.Windows.Forms.Label();
            this.m_lblIP = new System.Windows.Forms.Label();
            this.m_btnOK = new CommonCustomControlLib.CustomTextButtonEx();
            this.m_btnCancel = new CommonCustomControlLib.CustomTextButtonEx();
            this.m_txtID = new CommonCustomControlLib.CustomTextBoxEx();
            this.m_txtPassword = new CommonCustomControlLib.CustomTextBoxEx();
            this.m_txtPort = new CommonCustomControlLib.CustomTextBoxEx();
            this.m_lblPort = new System.Windows.Forms.Label();
            this.m_lblCustomizedData = new System.Windows.Forms.Label();
            this.m_txtCustomizingText = new CommonCustomControlLib.CustomTextBoxEx();
            this.m_txtIp = new CommonCustomControlLib.CustomIPInputBoxEx();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(296, 33);
            // 
            // m_lblID
            // 
            this.m_lblID.AutoSize = true;
            this.m_lblID.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_lblID.Location = new System.Drawing.Point(13, 50);
            this.m_lblID.Name = "m_lblID";
            this.m_lblID.Size = new System.Drawing.Size(27, 14);
            this.m_lblID.TabIndex = 1;
            this.m_lblID.Text = "ID :";
            // 
            // m_lblPassword
            // 
            this.m_lblPassword.AutoSize = true;
            this.m_lblPassword.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_lblPassword.Location = new System.Drawing.Point(13, 77);
            this.m_lblPassword.Name = "m_lblPassword";
            this.m_lblPassword.Size = new System.Drawing.Size(66, 14);
            this.m_lblPassword.TabIndex = 2;
            this.m_lblPassword.Text = "Password :";
            // 
            // m_lblIP
            // 
            this.m_lblIP.AutoSize = true;
            this.m_lblIP.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_lblIP.Location = new System.Drawing.Point(13, 104);
            this.m_lblIP.Name = "m_lblIP";
            this.m_lblIP.Size = new System.Drawing.Size(26, 14);
            this.m_lblIP.TabIndex = 4;
            this.m_lblIP.Text = "IP :";
            // 
            // m_lblPort
            // 
            this.m_lblPort.AutoSize = true;
            this.m_lblPort.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_lblPort.Location = new System.Drawing.Point(13, 131);
            this.m_lblPort.Name = "m_lblPort";
            this.m_lblPort.Size = new System.Drawing.Size(38, 14);
            this.m_lblPort.TabIndex = 13;
            this.m_lblPort.Text = "Port :";
            // 
            // m_btnOK
            // 
            this.m_btnOK.ButtonState = 0;
            this.m_btnOK.ButtonToggled = false;
            this.m_btnOK.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_btnOK.Location = new System.Drawing.Point(12, 306);
            this.m_btnOK.ManualStateChange = false;
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.Size = new System.Drawing.Size(100, 31);            
            this.m_btnOK.Style = 1;
            this.m_btnOK.TabIndex = 8;
            this.m_btnOK.Text = "OK";
            this.m_btnOK.TextBounds = new System.Drawing.Rectangle(0, 7, 20, 15);
            this.m_btnOK.TransparentColor = System.Drawing.Color.Empty;
            this.m_btnOK.UseVisualStyleBackColor = true;
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.ButtonState = 0;
            this.m_btnCancel.ButtonToggled = false;
            this.m_btnCancel.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_btnCancel.Location = new System.Drawing.Point(184, 306);
            this.m_btnCancel.ManualStateChange = false;
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(100, 31);            
            this.m_btnCancel.Style = 1;
            this.m_btnCancel.TabIndex = 9;
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.TextBounds = new System.Drawing.Rectangle(0, 7, 39, 15);
            this.m_btnCancel.TransparentColor = System.Drawing.Color.Empty;
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_txtID
            // 
            this.m_txtID.BackAlpha = ((byte)(10));
            this.m_txtID.CharacterSet = "";
            this.m_txtID.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_txtID.HorizontalMargin = 3;
            this.m_txtID.Location = new System.Drawing.Point(85, 43);
            this.m_txtID.MaxLength = 12;
            this.m_txtID.MultiLine = false;
            this.m_txtID.Name = "m_txtID";
            this.m_txtID.PasswordChar = '\0';
            this.m_txtID.ReadOnly = false;
            this.m_txtID.ShortcutsEnabled = true;
            this.m_txtID.Size = new System.Drawing.Size(199, 21);            
            this.m_txtID.Style = 0;
            this.m_txtID.TabIndex = 10; 
            this.m_txtID.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.m_txtID.UpperCaseOnly = false;
            this.m_txtID.UseSystemPasswordChar = false;
            // 
            // m_txtPassword
            // 
            this.m_txtPassword.BackAlpha = ((byte)(10));
            this.m_txtPassword.CharacterSet = "";
            this.m_txtPassword.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_txtPassword.HorizontalMargin = 3;
            this.m_txtPassword.Location = new System.Drawing.Point(85, 70);
            this.m_txtPassword.MaxLength = 12;
            this.m_txtPassword.MultiLine = false;
            this.m_txtPassword.Name = "m_txtPassword";
            this.m_txtPassword.PasswordChar = '●';
            this.m_txtPassword.ReadOnly = false;
            this.m_txtPassword.ShortcutsEnabled = true;
            this.m_txtPassword.Size = new System.Drawing.Size(200, 21);            
            this.m_txtPassword.Style = 0;
            this.m_txtPassword.TabIndex = 11;
            this.m_txtPassword.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.m_txtPassword.UpperCaseOnly = false;
            this.m_txtPassword.UseSystemPasswordChar = true;
            // 
            // m_txtIp
            // 
            this.m_txtIp.BackColor = System.Drawing.SystemColors.Window;
            this.m_txtIp.BackgroundImageSet = new System.Drawing.Image[] {
        ((System.Drawing.Image)(resources.GetObject("m_txtIp.BackgroundImageSet"))),
        ((System.Drawing.Image)(resources.GetObject("m_txtIp.BackgroundImageSet1"))),
        ((System.Drawing.Image)(resources.GetObject("m_txtIp.BackgroundImageSet2"))),
        null};
            this.m_txtIp.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_txtIp.ForeColorSet = new System.Drawing.Color[] {
        System.Drawing.Color.Black,
        System.Drawing.Color.Black,
        System.Drawing.Color.Black,
        System.Drawing.Color.Black};
            this.m_txtIp.Location = new System.Drawing.Point(85, 97);
            this.m_txtIp.Name = "m_txtIp";
            this.m_txtIp.Size = new System.Drawing.Size(200, 21);
            this.m_txtIp.Style = 0;
            this.m_txtIp.TabIndex = 17;
            this.m_txtIp.Text = "...";
            // 
            // m_txtPort
            // 
            this.m_txtPort.BackAlpha = ((byte)(10));
            this.m_txtPort.DigitOnly = true;
            this.m_txtPort.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_txtPort.HorizontalMargin = 3;
            this.m_txtPort.Location = new System.Drawing.Point(84, 124);
            this.m_txtPort.MaxLength = 5;
            this.m_txtPort.MultiLine = false;
            this.m_txtPort.Name = "m_txtPort";
            this.m_txtPort.ReadOnly = false;
            this.m_txtPort.ShortcutsEnabled = true;
            this.m_txtPort.Size = new System.Drawing.Size(200, 21);            
            this.m_txtPort.Style = 0;
            this.m_txtPort.TabIndex = 14;
            this.m_txtPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.m_txtPort.UpperCaseOnly = false;
            this.m_txtPort.UseSystemPasswordChar = false;
            // 
            // m_lblCustomizedData
            // 
            this.m_lblCustomizedData.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_lblCustomizedData.Location = new System.Drawing.Point(12, 161);
            this.m_lblCustomizedData.Name = "m_lblCustomizedData";
            this.m_lblCustomizedData.Size = new System.Drawing.Size(272, 21);
            this.m_lblCustomizedData.TabIndex = 15;
            this.m_lblCustomizedData.Text = "Customized Data";
            this.m_lblCustomizedData.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // m_txtCustomizingText
            // 
            this.m_txtCustomizingText.AutoScroll = true;
            this.m_txtCustomizingText.BackAlpha = ((byte)(10));
            this.m_txtCustomizingText.CharacterSet = "";
            this.m_txtCustomizingText.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_txtCustomizingText.HorizontalMargin = 3;
            this.m_txtCustomizingText.Location = new System.Drawing.Point(12, 185);
            this.m_txtCustomizingText.MaxLength = 1000;
            this.m_txtCustomizingText.MultiLine = true;
            this.m_txtCustomizingText.Name = "m_txtCustomizedData";
            this.m_txtCustomizingText.PasswordChar = '\0';
            this.m_txtCustomizingText.ReadOnly = false;
            this.m_txtCustomizingText.ShortcutsEnabled = true;
            this.m_txtCustomizingText.Size = new System.Drawing.Size(272, 90);            
            this.m_txtCustomizingText.Style = 0;
            this.m_txtCustomizingText.TabIndex = 15;
            this.m_txtCustomizingText.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.m_txtCustomizingText.UpperCaseOnly = false;
            this.m_txtCustomizingText.UseSystemPasswordChar = false;
            // 
            // ConfigurationPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(296, 340);
            this.Controls.Add(this.m_txtIp);
            this.Controls.Add(this.m_txtCustomizingText);
            this.Controls.Add(this.m_lblCustomizedData);
            this.Controls.Add(this.m_txtPort);
            this.Controls.Add(this.m_lblPort);
            this.Controls.Add(this.m_txtPassword);
            this.Controls.Add(this.m_txtID);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOK);
            this.Controls.Add(this.m_lblIP);
            this.Controls.Add(this.m_lblPassword);
            this.Controls.Add(this.m_lblID);
            this.Name = "ConfigurationPopup";
            this.Text = "BookmarkPopup";
            this.Load += new System.EventHandler(this.ConfigurationPopup_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ConfigurationPopup_Paint);
            this.Controls.SetChildIndex(this.m_lblID, 0);
            this.Controls.SetChildIndex(this.m_lblPassword, 0);
            this.Controls.SetChildIndex(this.m_lblIP, 0);
            this.Controls.SetChildIndex(this.titleBar, 0);
            this.Controls.SetChildIndex(this.m_btnOK, 0);
            this.Controls.SetChildIndex(this.m_btnCancel, 0);
            this.Controls.SetChildIndex(this.m_txtID, 0);
            this.Controls.SetChildIndex(this.m_txtPassword, 0);
            this.Controls.SetChildIndex(this.m_lblPort, 0);
            this.Controls.SetChildIndex(this.m_txtPort, 0);
            this.Controls.SetChildIndex(this.m_lblCustomizedData, 0);
            this.Controls.SetChildIndex(this.m_txtCustomizingText, 0);
            this.Controls.SetChildIndex(this.m_txtIp, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
