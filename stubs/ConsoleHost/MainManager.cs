// Part of the console stand-in: the main manager (BASE_MAIN). It answers the viewer's requests from the
// data center, through the viewer's PluginInput link, and prints one line for each request it gets.
// Streams and thumbnails are answered from a thread of their own, as a server's answer arrives.
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.IManager;
using DllPluginViewMan;
using LogLib;

namespace ConsoleHost
{
    public class MainManager : BaseFormMan
    {
        /// <summary>
        /// The main manager's link as the viewer holds it.
        /// </summary>
        private class MainInput : IManInput
        {
            public MainInput(MainManager main)
            {
                m_nManType = MAN_TYPE.BASE_MAIN;
                m_nDestManType = MAN_TYPE.PLUGIN_VIEW_MAN;
                m_BaseMan = main;
            }

            public override int OnResponse(RequestObj ResObj) { return m_BaseMan.OnResponse(ResObj); }
            public override int OnEvent(EventObj EvtObj) { return m_BaseMan.OnEvent(EvtObj); }
            public override int OnMedia(MediaObj MedObj) { return m_BaseMan.OnMedia(MedObj); }
        }

        private const int ANSWER_DELAY_MS = 300;
        private const int FRAME_INTERVAL_MS = 100;
        private const int FRAME_BYTES = 4096;

        private readonly DataCenter m_dataCenter = DataCenter.GetInstance();
        private readonly ConcurrentDictionary<uint, Guid> m_dicStreams = new ConcurrentDictionary<uint, Guid>();
        private int m_nLastMediaID = 0;

        public MainManager()
        {
            m_nManType = MAN_TYPE.BASE_MAIN;
        }

        public void Link(PluginViewForm viewer)
        {
            m_lstInput.Add(new PluginInput(viewer, MAN_TYPE.BASE_MAIN));
            viewer.m_lstInput.Add(new MainInput(this));
        }

        public override int Request(ref RequestObj ReqObj)
        {
            // The answer goes back to whoever sent the request, as the same object.
            IManInput requestor = GetInput(ReqObj.PopRequestor());
            RequestObj ResObj = ReqObj;
            object data = ReqObj.m_lstData.Count > 0 ? ReqObj.m_lstData[0] : null;

            switch (ReqObj.m_nCommand)
            {
                case REQ_TYPE.GET_DEVICE_TREE_LIST:
                    ResObj.m_lstData.AddRange(m_dataCenter.GetChannelList());
                    Print(ReqObj, ResObj.m_lstData.Count + " units");
                    requestor.OnResponse(ResObj);
                    break;
                case REQ_TYPE.LOGOUT:
                    Print(ReqObj, "");
                    requestor.OnResponse(ResObj);
                    break;
                case REQ_TYPE.SHOW_VIEWER:
                    ShowViewer viewer = (ShowViewer)data;
                    Print(ReqObj, viewer.m_nManType + " show=" + viewer.m_bShow);
                    if (!viewer.m_bShow)
                    {
                        // Hiding a viewer refreshes the room, and the viewer hears of it.
                        RequestObj refresh = new RequestObj(REQ_TYPE.M_REFRESH_ROOM);
                        refresh.m_lstData.Add(viewer);
                        requestor.OnResponse(refresh);
                    }
                    break;
                case REQ_TYPE.EVENT_STREAM:
                    MediaReq media = (MediaReq)data;
                    media.m_nMediaID = (uint)Interlocked.Increment(ref m_nLastMediaID);
                    m_dicStreams[media.m_nMediaID] = media.Uuid;
                    Print(ReqObj, CameraName(media.Uuid) + " media=" + media.m_nMediaID);
                    new Thread(() => Stream(requestor, ResObj, media.m_nMediaID)) { IsBackground = true }.Start();
                    break;
                case REQ_TYPE.EVENT_STREAM_STOP:
                    MediaReq stop = (MediaReq)data;
                    Guid camera;
                    m_dicStreams.TryRemove(stop.m_nMediaID, out camera);
                    Print(ReqObj, CameraName(stop.Uuid) + " media=" + stop.m_nMediaID);
                    break;
                case REQ_TYPE.SET_STREAM_PTZ:
                    PtzCtrl ptz = (PtzCtrl)data;
                    Print(ReqObj, CameraName(ptz.Uuid) + " command=" + ptz.m_nCommand + " action=" + ptz.m_nAction +
                        (ptz.m_lstItem.Count > 0 ? " preset=" + ptz.m_lstItem[0].m_nIndex : " speed=" + ptz.m_nSpeed));
                    break;
                case REQ_TYPE.GET_THUMBNAIL:
                    Thumbnail thumbnail = (Thumbnail)data;
                    Print(ReqObj, CameraName(thumbnail.Uuid) + " time=" + thumbnail.m_nUTC);
                    new Thread(() =>
                    {
                        Thread.Sleep(ANSWER_DELAY_MS);
                        thumbnail.m_btImage = MakeThumbnail(thumbnail);
                        requestor.OnResponse(ResObj);
                    }) { IsBackground = true }.Start();
                    break;
                default:
                    Print(ReqObj, "");
                    break;
            }
            return (int)RES_CODE.RES_SUCCESS;
        }

        private static void Print(RequestObj ReqObj, string detail)
        {
            Console.WriteLine(("request " + ReqObj.m_nCommand + " " + detail).TrimEnd());
        }

        private string CameraName(Guid uuid)
        {
            BaseUnit unit = m_dataCenter.GetChannel(uuid);
            return "camera=" + (unit == null ? uuid.ToString() : unit.Name);
        }

        /// <summary>
        /// Answers the stream request, then sends its frames until the stream is stopped.
        /// </summary>
        private void Stream(IManInput requestor, RequestObj ResObj, uint mediaId)
        {
            Thread.Sleep(ANSWER_DELAY_MS);
            ResObj.m_nResCode = RES_CODE.RES_SUCCESS;
            requestor.OnResponse(ResObj);

            // A stream that is served is followed by its camera's mask.
            Guid camera;
            if (m_dicStreams.TryGetValue(mediaId, out camera))
            {
                RequestObj maskObj = new RequestObj(REQ_TYPE.GET_CHANNEL_MASK) { m_nResCode = RES_CODE.RES_SUCCESS };
                maskObj.m_lstData.Add(new CameraMask() { Uuid = camera });
                Console.WriteLine("mask " + CameraName(camera));
                requestor.OnResponse(maskObj);
            }
            for (int frame = 0; m_dicStreams.ContainsKey(mediaId); frame++)
            {
                MediaObj medObj = new MediaObj() { m_nMediaID = mediaId, m_btData = new byte[FRAME_BYTES] };
                BitConverter.GetBytes(frame).CopyTo(medObj.m_btData, 0);
                try
                {
                    requestor.OnMedia(medObj);
                }
                catch (Exception e)
                {
                    // The viewer's failure to take one frame does not end the console's stream.
                    LogManager.OutputDebugString(1, SUB_LOG_TYPE.EXCEPTION, "[ConsoleHost] frame " + frame + ": " + e.Message);
                }
                Thread.Sleep(FRAME_INTERVAL_MS);
            }
        }

        /// <summary>
        /// A PNG naming the camera and the time asked for, on a colour of that camera's own.
        /// </summary>
        private byte[] MakeThumbnail(Thumbnail thumbnail)
        {
            using (Bitmap image = new Bitmap(160, 90))
            using (Graphics g = Graphics.FromImage(image))
            using (MemoryStream stream = new MemoryStream())
            {
                byte[] id = thumbnail.Uuid.ToByteArray();
                g.Clear(Color.FromArgb(64 + id[15] % 128, 64 + id[14] % 128, 64 + id[13] % 128));
                DateTime time = CommUtil.ConvertTimeTToDateTime(thumbnail.m_nUTC, DateTimeKind.Utc);
                g.DrawString(CameraName(thumbnail.Uuid) + "\n" + time.ToString("u"), SystemFonts.DefaultFont, Brushes.White, 4, 4);
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
