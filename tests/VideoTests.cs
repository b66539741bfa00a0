/*
 * Checks media for plug-ins two ways. Most tests open the sample plug-in, press its buttons with
 * Click(camera, button), and read its status line through Status and the request lines the console
 * got; the renderers in VideoPanel, FramesLabel and ThumbnailBox show the results. PtzRules and
 * ThumbnailRules call viewer.Form directly and get CommonLib result codes, while the plug-in and
 * ConsoleMediaService give the SDK's. Media IDs count up from 1 within a viewer, which the stop
 * checks rely on.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CommonLib.Channels;
using Direct2DScreen;
using DllPluginViewMan.FrameworkImpl;
using Xunit;
using RES_CODE = CommonLib.RES_CODE;
using PTZ_COMMAND = CommonLib.PTZ_COMMAND;
using PTZ_ACTION = CommonLib.PTZ_ACTION;
using Sdk = Stw.Ssm.Common.Types;

namespace ViewerTests
{
    /// <summary>
    /// Video for plug-ins, through the sample plug-in's buttons, and the rules of PTZ and thumbnails.
    /// </summary>
    public class VideoTests
    {
        /// <summary>
        /// Lobby PTZ takes PTZ; Entrance does not.
        /// </summary>
        private static readonly string[] TwoCameras = { "Lobby PTZ", "Entrance" };

        private static Viewer OpenPlugin()
        {
            Viewer viewer = new Viewer();
            viewer.DoubleClickPlugin();
            return viewer;
        }

        private static long Frames(Viewer viewer)
        {
            string text = viewer.Find<Label>("FramesLabel").Text;
            // The label reads like "Frames: 12, bytes: 3400"; splitting on spaces and commas gives
            // Frames:, 12, an empty piece, bytes:, 3400, so index 1 is the count. An empty label,
            // before any frame, counts as 0.
            return text.Length == 0 ? 0 : long.Parse(text.Split(' ', ',')[1]);
        }

        private static Guid CameraId(string name)
        {
            // Single throws if no camera, or more than one, has the name.
            return DataCenter.GetInstance().GetChannelList(CHANNEL_TYPE.CAMERA).Single(unit => unit.Name == name).Uuid;
        }

        [Fact]
        public void ShowVideoPutsRendererOfTheCameraInPanelAndCloseVideoRemovesIt()
        {
            using (Viewer viewer = OpenPlugin())
            {
                Panel panel = viewer.Find<Panel>("VideoPanel");
                foreach (string camera in TwoCameras)
                {
                    viewer.Click(camera, "Show video");
                    // Single holds because each pass ends with Close video emptying the panel.
                    D2dSwapRender render = panel.Controls.OfType<D2dSwapRender>().Single();
                    Assert.Equal(CameraId(camera), render.nCamUID);
                    Viewer.Pump(() => render.Text.Contains("EVENT_STREAM RES_SUCCESS"));

                    viewer.Click(camera, "Close video");
                    Assert.Equal("Close video: RESPONSE_SUCCESS", viewer.Status);
                    Assert.Empty(panel.Controls);
                    Assert.True(render.IsDisposed);
                }
            }
        }

        [Fact]
        public void OpenStreamCountsFramesUntilCloseVideoStopsIt()
        {
            using (Viewer viewer = OpenPlugin())
            {
                foreach (string camera in TwoCameras)
                {
                    // The frame count is never reset between streams, so the wait is for three
                    // more than before this camera's stream.
                    long before = Frames(viewer);
                    viewer.Click(camera, "Open stream");
                    // Status is then "Media 1" and so on; the second word is the media ID the stop
                    // request must carry.
                    string media = viewer.Status.Split(' ')[1];
                    Viewer.Pump(() => Frames(viewer) >= before + 3);

                    viewer.Click(camera, "Close video");
                    Assert.Equal("request EVENT_STREAM_STOP camera=" + camera + " media=" + media, viewer.Requests.Last());
                    // The first wait lets frames already on the way land; the count must then stay
                    // put through the second.
                    Viewer.Wait(300);
                    long stopped = Frames(viewer);
                    Viewer.Wait(500);
                    Assert.Equal(stopped, Frames(viewer));
                }
            }
        }

        [Fact]
        public void ClosingTabAndWindowStopEveryStreamStillOpen()
        {
            // Declared outside the using so its requests can still be read after Dispose.
            Viewer viewer = OpenPlugin();
            using (viewer)
            {
                foreach (string camera in TwoCameras)
                {
                    viewer.Click(camera, "Open stream");
                }
                viewer.Find<Rensato.Ssm.Ui.Controls.ChromeTabControl>("PluginTab").CloseTab(viewer.Tabs.SelectedTab);
                // Closing the tab stops both streams, media 1 and 2, in the order they were
                // opened.
                Assert.Equal(new[] { "camera=Lobby PTZ media=1", "camera=Entrance media=2" }, Stops(viewer));

                viewer.DoubleClickPlugin();
                viewer.Click("Lobby PTZ", "Show video");
                // These two stay open, so disposing the viewer must stop media 3 and 4.
                viewer.Click("Entrance", "Open stream");
            }
            // The last two stops may come in either order, so lines are sorted by their last
            // character, the media digit: media=3 before media=4.
            Assert.Equal(new[] { "camera=Lobby PTZ media=1", "camera=Entrance media=2", "camera=Lobby PTZ media=3", "camera=Entrance media=4" },
                Stops(viewer).OrderBy(line => line.Substring(line.Length - 1)));
        }

        [Fact]
        public void MaskOfCameraReachesEveryRendererOfThatCameraAndNoOther()
        {
            using (Viewer viewer = OpenPlugin())
            {
                Panel panel = viewer.Find<Panel>("VideoPanel");
                viewer.Click(TwoCameras[1], "Show video");
                D2dSwapRender other = panel.Controls.OfType<D2dSwapRender>().Single();
                // Entrance is shown first and its renderer gets its mask before Lobby PTZ is shown
                // twice.
                Viewer.Pump(() => other.Text.EndsWith("mask of camera " + TwoCameras[1]));

                viewer.Click(TwoCameras[0], "Show video");
                viewer.Click(TwoCameras[0], "Show video");
                D2dSwapRender[] renders = panel.Controls.OfType<D2dSwapRender>().Where(render => render != other).ToArray();
                // The console is asked once per Lobby PTZ renderer and both must end with Lobby
                // PTZ's mask; after a pause the Entrance renderer must still show its own.
                Viewer.Pump(() => viewer.Requests.Count(line => line == "mask camera=" + TwoCameras[0]) == 2 &&
                    renders.All(render => render.Text.EndsWith("mask of camera " + TwoCameras[0])));
                Viewer.Wait(300);
                Assert.EndsWith("mask of camera " + TwoCameras[1], other.Text);
            }
        }

        private static string[] Stops(Viewer viewer)
        {
            const string STOP = "request EVENT_STREAM_STOP ";
            // Gives each stop request with its prefix cut off, for example camera=Entrance
            // media=2.
            return viewer.Requests.Where(line => line.StartsWith(STOP)).Select(line => line.Substring(STOP.Length)).ToArray();
        }

        [Fact]
        public void PtzActionReachesConsoleOnlyForPtzCamera()
        {
            using (Viewer viewer = OpenPlugin())
            {
                viewer.Click("Lobby PTZ", "PTZ zoom in");
                Assert.Equal("PTZ: RESPONSE_SUCCESS", viewer.Status);
                Assert.Equal("request SET_STREAM_PTZ camera=Lobby PTZ command=MOTION action=ZOOM_IN speed=0", viewer.Requests.Last());
                int sent = viewer.Requests.Length;

                // Entrance is refused by an exception, shown by the plug-in as refused, and no
                // request goes out.
                viewer.Click("Entrance", "PTZ zoom in");
                Assert.StartsWith("PTZ zoom in refused", viewer.Status);
                Assert.Equal(sent, viewer.Requests.Length);
            }
        }

        [Fact]
        public void PtzRules()
        {
            using (Viewer viewer = new Viewer())
            {
                Guid lobby = CameraId("Lobby PTZ");
                Func<PTZ_COMMAND, PTZ_ACTION, int, RES_CODE> ptz = (command, action, param) => viewer.Form.PerformPtzAction(lobby, command, action, param);

                // MOVE and STOP requests carry the parameter as speed, PRESET as preset; each call
                // here succeeds and sends one request.
                Assert.Equal(RES_CODE.RES_SUCCESS, ptz(PTZ_COMMAND.MOVE, PTZ_ACTION.MOVE_DOWNLEFT, 5));
                Assert.EndsWith("action=MOVE_DOWNLEFT speed=5", viewer.Requests.Last());
                Assert.Equal(RES_CODE.RES_SUCCESS, ptz(PTZ_COMMAND.PRESET, PTZ_ACTION.PRESET, 3));
                Assert.EndsWith("action=PRESET preset=3", viewer.Requests.Last());
                Assert.Equal(RES_CODE.RES_SUCCESS, ptz(PTZ_COMMAND.STOP, PTZ_ACTION.NONE, 0));
                Assert.EndsWith("command=STOP action=NONE speed=0", viewer.Requests.Last());
                Assert.Equal(RES_CODE.RES_SUCCESS, ptz(PTZ_COMMAND.MOVE, PTZ_ACTION.PTZ_ACTION_STOP, 0));
                Assert.EndsWith("action=PTZ_ACTION_STOP speed=0", viewer.Requests.Last());

                ConsoleMediaService media = new ConsoleMediaService();
                media.SetPluginViewForm(viewer.Form);
                // Through ConsoleMediaService success comes back as the SDK's RESPONSE_SUCCESS and
                // the command is sent as MOTION.
                Assert.Equal(Sdk.RES_CODE.RESPONSE_SUCCESS, media.PerformPtzAction(lobby, Sdk.PTZ_COMMAND.MOTION, Sdk.PTZ_ACTION.MOVE_UP, 0));
                Assert.EndsWith("command=MOTION action=MOVE_UP speed=0", viewer.Requests.Last());
                int sent = viewer.Requests.Length;

                // A negative preset and an unknown camera are rejected with their own codes.
                Assert.Equal(RES_CODE.E_INVALID_MSG, ptz(PTZ_COMMAND.PRESET, PTZ_ACTION.PRESET, -1));
                Assert.Equal(RES_CODE.E_UNIT_NOT_EXIST, viewer.Form.PerformPtzAction(Guid.NewGuid(), PTZ_COMMAND.MOVE, PTZ_ACTION.ZOOM_IN, 1));

                // Status 0 on the camera's parent recorder and, once it is connected again, a user
                // group with no permission each forbid PTZ; the request count shows no refused
                // call was sent.
                DataCenter center = DataCenter.GetInstance();
                ((Recorder)center.GetParentChannel(lobby)).Status = 0;
                Assert.Equal(RES_CODE.E_UNIT_FORBID_TO_CONTROL_PTZ, ptz(PTZ_COMMAND.MOVE, PTZ_ACTION.ZOOM_IN, 1));
                ((Recorder)center.GetParentChannel(lobby)).Status = (long)CommonLib.Device_Status.DEVICE_STATUS_CONNECTED;
                ((UserGroup)center.GetConfig(center.UserGroupUuid)).m_nPermission = UserGroup.PermissionType.NONE;
                Assert.Equal(RES_CODE.E_UNIT_FORBID_TO_CONTROL_PTZ, ptz(PTZ_COMMAND.MOVE, PTZ_ACTION.ZOOM_IN, 1));
                Assert.Equal(sent, viewer.Requests.Length);
            }
        }

        [Fact]
        public void ThumbnailRequestThenGetShowsTheImageMadeForTheCamera()
        {
            using (Viewer viewer = OpenPlugin())
            {
                foreach (string camera in TwoCameras)
                {
                    // Request thumbnail succeeds at once; the image comes later, so Get thumbnail
                    // is pressed on each pump until the status shows it, 160 pixels wide.
                    viewer.Click(camera, "Request thumbnail");
                    Assert.Equal("Request thumbnail: RESPONSE_SUCCESS", viewer.Status);
                    Assert.StartsWith("request GET_THUMBNAIL camera=" + camera, viewer.Requests.Last());

                    Viewer.Pump(() =>
                    {
                        viewer.Click(camera, "Get thumbnail");
                        return viewer.Status.StartsWith("Thumbnail of");
                    });
                    Assert.StartsWith("Thumbnail of " + CameraId(camera), viewer.Status);
                    Assert.EndsWith("RESPONSE_SUCCESS", viewer.Status);
                    Assert.Equal(160, viewer.Find<PictureBox>("ThumbnailBox").Image.Width);
                }
            }
        }

        [Fact]
        public void ThumbnailRequestBeforeTheAnswerAndForLocalTimeAreRefused()
        {
            using (Viewer viewer = OpenPlugin())
            {
                viewer.Click("Lobby PTZ", "Request thumbnail");
                // A second request while the first is unanswered is refused, as is Get thumbnail
                // before the answer.
                viewer.Click("Entrance", "Request thumbnail");
                Assert.StartsWith("Request thumbnail refused", viewer.Status);
                viewer.Click("Lobby PTZ", "Get thumbnail");
                Assert.StartsWith("Get thumbnail refused", viewer.Status);

                Viewer.Wait(500);
                // Checked, the plug-in passes DateTime.Now, whose Kind is Local, and that is
                // refused too; of the three requests only the first reached the console.
                viewer.Find<CheckBox>("LocalTimeBox").Checked = true;
                viewer.Click("Entrance", "Request thumbnail");
                Assert.StartsWith("Request thumbnail refused", viewer.Status);
                Assert.Single(viewer.Requests, line => line.StartsWith("request GET_THUMBNAIL"));
            }
        }

        [Fact]
        public void ThumbnailRules()
        {
            using (Viewer viewer = new Viewer())
            {
                DateTime time = new DateTime(2026, 12, 1, 8, 30, 15, DateTimeKind.Utc);
                // Before any request there is no image to get; Loading dock does not support
                // thumbnails, and an unknown camera does not exist.
                Assert.Equal(RES_CODE.E_NETWORK_RECEIVE_FAIL, viewer.Form.GetThumbnailImage(out _, out _, out _));
                Assert.Equal(RES_CODE.E_UNIT_NOT_SUPPORT_RECORDING_TYPE, viewer.Form.RequestThumbnail(CameraId("Loading dock"), time));
                Assert.Equal(RES_CODE.E_UNIT_NOT_EXIST, viewer.Form.RequestThumbnail(Guid.NewGuid(), time));
                Assert.Equal(RES_CODE.RES_SUCCESS, viewer.Form.RequestThumbnail(CameraId("Entrance"), time));

                Guid camera = Guid.Empty;
                DateTime shot = DateTime.MinValue;
                byte[] image = null;
                // Polls until the image is there; the camera and time come back as asked, the time
                // still UTC.
                Viewer.Pump(() => viewer.Form.GetThumbnailImage(out camera, out shot, out image) == RES_CODE.RES_SUCCESS);
                Assert.Equal(CameraId("Entrance"), camera);
                Assert.Equal(time, shot);
                Assert.Equal(DateTimeKind.Utc, shot.Kind);
                Assert.NotEmpty(image);
            }
        }
    }
}
