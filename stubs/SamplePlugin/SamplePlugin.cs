// A sample extension plug-in: it shows the settings the console handed it, lists the units of the
// data service, takes a unit dropped from the device tree, and uses the media service for video,
// streams, PTZ and thumbnails. Each refusal of the console is shown.
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Stw.Ssm.Common.Types;
using Stw.Ssm.Common.Types.Units;
using Stw.Ssm.Sdk.Extension;
using Stw.Ssm.Sdk.Extension.Services;

namespace SamplePlugin
{
    public class SamplePlugin : Plugin
    {
        [Import]
        private ExtensionDataService m_dataService = null;

        [Import]
        private ExtensionMediaService m_mediaService = null;

        public readonly Label SettingsLabel = new Label() { Name = "SettingsLabel", Dock = DockStyle.Top, Height = 20 };
        public readonly TextBox UnitsBox = new TextBox() { Name = "UnitsBox", Dock = DockStyle.Left, Width = 380, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        public readonly Label DroppedLabel = new Label() { Name = "DroppedLabel", Dock = DockStyle.Top, Height = 20, Text = "Drop a unit here" };
        public readonly ComboBox CameraBox = new ComboBox() { Name = "CameraBox", Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly CheckBox LocalTimeBox = new CheckBox() { Name = "LocalTimeBox", Text = "Local time", AutoSize = true };
        public readonly Label StatusLabel = new Label() { Name = "StatusLabel", Dock = DockStyle.Top, Height = 20 };
        public readonly Label FramesLabel = new Label() { Name = "FramesLabel", Dock = DockStyle.Top, Height = 20 };
        public readonly Panel VideoPanel = new Panel() { Name = "VideoPanel", Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
        public readonly PictureBox ThumbnailBox = new PictureBox() { Name = "ThumbnailBox", Dock = DockStyle.Right, Width = 170 };

        private uint m_nMediaId = 0;
        private long m_nFrames = 0;
        private long m_nBytes = 0;

        public SamplePlugin()
        {
            ForeColor = SystemColors.ControlText;
            FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.Add(CameraBox);
            AddButton(buttons, "Show video", () => Show(m_mediaService.ShowVideo(VideoPanel.Handle, SelectedCamera.Id, true)));
            AddButton(buttons, "Open stream", () => Show(m_mediaService.ShowVideo(SelectedCamera.Id, false)));
            AddButton(buttons, "Close video", () => Report("Close video", m_mediaService.CloseVideo(m_nMediaId)));
            AddButton(buttons, "PTZ zoom in", () => Report("PTZ", m_mediaService.PerformPtzAction(SelectedCamera.Id, PTZ_COMMAND.MOTION, PTZ_ACTION.ZOOM_IN, 0)));
            AddButton(buttons, "Request thumbnail", () => Report("Request thumbnail",
                m_mediaService.RequestThumbnail(SelectedCamera.Id, LocalTimeBox.Checked ? DateTime.Now : DateTime.UtcNow)));
            AddButton(buttons, "Get thumbnail", GetThumbnail);
            buttons.Controls.Add(LocalTimeBox);

            Controls.Add(VideoPanel);
            Controls.Add(ThumbnailBox);
            Controls.Add(UnitsBox);
            Controls.Add(FramesLabel);
            Controls.Add(StatusLabel);
            Controls.Add(DroppedLabel);
            Controls.Add(buttons);
            Controls.Add(SettingsLabel);

            AllowDrop = true;
            DragEnter += (s, e) => e.Effect = DroppedUnit(e.Data) != null ? DragDropEffects.Copy : DragDropEffects.None;
            DragDrop += (s, e) => DroppedLabel.Text = "Dropped: " + DroppedUnit(e.Data).Name;
        }

        private SsmCamera SelectedCamera { get { return (SsmCamera)CameraBox.SelectedItem; } }

        private static SsmUnit DroppedUnit(IDataObject data)
        {
            return data.GetFormats().Select(format => data.GetData(format) as SsmUnit).FirstOrDefault(unit => unit != null);
        }

        private void AddButton(FlowLayoutPanel buttons, string text, Action action)
        {
            Button button = new Button() { Name = text, Text = text, AutoSize = true };
            button.Click += (s, e) =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // The console refuses with an exception where it has no SDK code for its answer.
                    StatusLabel.Text = text + " refused: " + ex.Message;
                }
            };
            buttons.Controls.Add(button);
        }

        private void Show(uint mediaId)
        {
            m_nMediaId = mediaId;
            StatusLabel.Text = "Media " + mediaId;
        }

        private void Report(string what, RES_CODE code)
        {
            StatusLabel.Text = what + ": " + code;
        }

        private void GetThumbnail()
        {
            Guid cameraId;
            DateTime time;
            byte[] image;
            RES_CODE code = m_mediaService.GetThumbnailImage(out cameraId, out time, out image);
            ThumbnailBox.Image = Image.FromStream(new MemoryStream(image));
            StatusLabel.Text = "Thumbnail of " + cameraId + " at " + time.ToString("u") + ": " + code;
        }

        /// <summary>
        /// Shows the settings it was handed (not the password) and what the data service lists.
        /// </summary>
        public override void OnStart()
        {
            SettingsLabel.Text = string.Format("ID: {0}  IP: {1}  Port: {2}  Text: {3}", ID, IP, Port, CustomizingText);

            StringBuilder text = new StringBuilder();
            Action<string, System.Collections.Generic.IEnumerable<SsmUnit>> list = (title, units) =>
                text.AppendLine(title + ": " + string.Join(", ", units.Select(unit => unit.Name)));
            list("Sites", m_dataService.GetSites());
            list("Cameras", m_dataService.GetCameras());
            SsmSite firstSite = m_dataService.GetSites().FirstOrDefault();
            if (firstSite != null)
            {
                list("Cameras of " + firstSite.Name, m_dataService.GetCamerasBySite(firstSite.Id));
            }
            foreach (SsmDevice device in m_dataService.GetDevices())
            {
                list("Cameras of " + device.Name, m_dataService.GetCamerasByDevice(device.Id));
            }
            list("Devices", m_dataService.GetDevices());
            list("Alarm inputs", m_dataService.GetAlarmIns());
            list("Alarm outputs", m_dataService.GetAlarmOuts());
            list("Transaction servers", m_dataService.GetTransactionServers());
            text.AppendLine("Language: " + m_dataService.GetCurrentLanguage());
            UnitsBox.Text = text.ToString();

            CameraBox.Items.Clear();
            CameraBox.Items.AddRange(m_dataService.GetCameras().ToArray());
            CameraBox.DisplayMember = "Name";
            if (CameraBox.Items.Count > 0)
            {
                CameraBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Counts the frames of the streams it opened; they come on the console's thread.
        /// </summary>
        public override void OnMediaReceived(uint mediaId, byte[] data)
        {
            long frames = Interlocked.Increment(ref m_nFrames);
            long bytes = Interlocked.Add(ref m_nBytes, data.Length);
            if (IsHandleCreated)
            {
                BeginInvoke((Action)(() => FramesLabel.Text = "Frames: " + frames + ", bytes: " + bytes));
            }
        }
    }
}
