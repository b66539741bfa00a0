// Stand-in for the console's CommonLib: the message objects, enums and helpers that the viewer uses.
// Written from the viewer's calls; only the members it (and the host stand-in) calls are here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace CommonLib
{
    public class BaseObj
    {
    }

    public enum REQ_TYPE
    {
        GET_DEVICE_TREE_LIST, LOGINFORM, LOGOUT, UPPER_ML_UI_LOCK, SHOW_VIEWER, M_REFRESH_ROOM,
        EVENT_STREAM, EVENT_STREAM_STOP, GET_CHANNEL_MASK, GET_THUMBNAIL, SET_STREAM_PTZ,
        RES_MEDIA_RECORD_PLAY_START, RES_MEDIA_RECORD_PLAY_STOP, EVT_READ_END_EXPORT_FILE
    }

    public enum SUB_REQ_TYPE { DEFAULT }

    public enum RES_CODE
    {
        RES_SUCCESS, E_VIEWER_INCLOSE, E_UNIT_NOT_EXIST, E_UNIT_FORBID_TO_CONTROL_PTZ, E_INVALID_MSG,
        E_UNIT_INTERNAL_ERRORS, E_UNIT_NOT_SUPPORT_RECORDING_TYPE, E_RETRY, E_NETWORK_RECEIVE_FAIL,
        WARNING_WRONG_USER_INFO, WARNING_INVALID_USER, WARNING_CANNOT_LOGIN, WARNING_ACCESS_DENIED,
        ERROR_INVALID_CHANNEL, REQUEST_NEGOTIATION_COMPLETE
    }

    public enum MAN_TYPE { BASE_MAIN, PLUGIN_VIEW_MAN, MISMATCH_PLUGIN_VWR }

    public enum EVENT_TYPE { DEFAULT }

    public enum SERVICE_STATUS { STOPPED, START_EXECUTED }

    public enum PROFILE_TYPE { HIGH_PROFILE, LOW_PROFILE }

    public enum STREAM_TYPE { MASTER_CONTEXT }

    public enum PTZ_COMMAND { NONE, MOTION, THREED, MOVE, PRESET, STOP }

    public enum PTZ_ACTION
    {
        NONE, MOVE_DOWNLEFT, MOVE_ABSOLUTE, ZOOM_OUT, SPEED_UP, SPEED_DOWN, STOP, PRESET, PATTERN_RUN,
        FOCUX_FAR, ZOOM_IN, FOCUS_NEAR, IRIS_CLOSE, IRIS_OPEN, PTZ_ACTION_STOP,
        MOVE_UP, MOVE_DOWN, MOVE_LEFT, MOVE_RIGHT, MOVE_UPLEFT, MOVE_UPRIGHT, MOVE_DOWNRIGHT
    }

    public enum PTZ_CAP_TYPE { NOT_SUPPORTED, SUPPORTED }

    [Flags]
    public enum Capablilty : long { NONE = 0, CAPABLITY_PTZ_CONTROL = 1 }

    [Flags]
    public enum Device_Status : long { NONE = 0, DEVICE_STATUS_CONNECTED = 1 }

    public static class Defines
    {
        public const int WM_ACTIVATE = 0x0006;
        public const int WM_KILLFOCUS = 0x0008;
    }

    /// <summary>
    /// A request, and the response to it. The stack of requestors says whom the answer goes back to.
    /// </summary>
    public class RequestObj : BaseObj
    {
        private static int s_nLastSeqID = 0;
        private readonly Stack<MAN_TYPE> m_stkRequestor = new Stack<MAN_TYPE>();

        public REQ_TYPE m_nCommand;
        public SUB_REQ_TYPE m_nSubCommand = SUB_REQ_TYPE.DEFAULT;
        public RES_CODE m_nResCode = RES_CODE.RES_SUCCESS;
        public List<object> m_lstData = new List<object>();
        public uint m_nSeqID;

        public RequestObj()
        {
            do
            {
                m_nSeqID = (uint)Interlocked.Increment(ref s_nLastSeqID);
            } while (m_nSeqID == 0);
        }

        public RequestObj(REQ_TYPE nCommand) : this()
        {
            m_nCommand = nCommand;
        }

        public void PushRequestor(MAN_TYPE nManType)
        {
            m_stkRequestor.Push(nManType);
        }

        public MAN_TYPE PopRequestor()
        {
            return m_stkRequestor.Pop();
        }
    }

    public class EventObj : BaseObj
    {
        public EVENT_TYPE m_nCommand;
        public Guid m_Uuid;
        public List<object> m_lstData = new List<object>();
    }

    /// <summary>
    /// One frame of a stream.
    /// </summary>
    public class MediaObj : BaseObj
    {
        public RES_CODE m_nResCode = RES_CODE.RES_SUCCESS;
        public uint m_nMediaID;
        public byte[] m_btData = new byte[0];
    }

    public class ShowViewer
    {
        public bool m_bShow;
        public MAN_TYPE m_nManType;
    }

    public class CameraMask
    {
        public Guid Uuid;
    }

    public class EventActionInfo
    {
        public class MetaInfo
        {
            public string m_Log;
        }

        public MetaInfo m_MetaInfo = new MetaInfo();
    }

    /// <summary>
    /// The console's string table.
    /// </summary>
    public class Language
    {
        private static readonly Language s_instance = new Language();

        // One column a language: 0 English, 1 Korean (the SDK's LANGUAGE_TYPE numbering).
        private static readonly Dictionary<string, string[]> s_texts = new Dictionary<string, string[]>()
        {
            { "IDS_CMS_SETUP", new[] { "Setup", "설정" } },
            { "IDS_CMS_ID", new[] { "ID", "아이디" } },
            { "IDS_CMS_PASSWORD", new[] { "Password", "비밀번호" } },
            { "IDS_CMS_PORT_NUMBER", new[] { "Port", "포트 번호" } },
            { "IDS_CMS_CUSTOMIZING_TEXT", new[] { "Customizing Text", "사용자 정의 텍스트" } },
            { "IDS_CMS_OK", new[] { "OK", "확인" } },
            { "IDS_CMS_CANCEL", new[] { "Cancel", "취소" } },
        };

        public int nLanguageType = 0;

        public static Language GetInstance()
        {
            return s_instance;
        }

        public string GetText(string id)
        {
            string[] texts;
            return s_texts.TryGetValue(id, out texts) ? texts[nLanguageType] : id;
        }
    }

    public static class CommUtil
    {
        private static readonly DateTime s_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Whether a window's title should turn inactive when the named control takes the activation.
        /// </summary>
        public static bool ChangeTilteEnable(string name)
        {
            return !string.IsNullOrEmpty(name);
        }

        public static long ConvertDateTimeToTimeT(DateTime time)
        {
            return (long)(time.ToUniversalTime() - s_epoch).TotalSeconds;
        }

        public static DateTime ConvertTimeTToDateTime(long timeT, DateTimeKind kind)
        {
            DateTime utc = s_epoch.AddSeconds(timeT);
            return kind == DateTimeKind.Local ? utc.ToLocalTime() : DateTime.SpecifyKind(utc, kind);
        }

        public static string GetDefaultFont()
        {
            return "Tahoma";
        }

        public static void FormLocate_MonitorCenter(Form form, Screen screen)
        {
            Rectangle area = (screen ?? Screen.PrimaryScreen).WorkingArea;
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(area.X + (area.Width - form.Width) / 2, area.Y + (area.Height - form.Height) / 2);
        }

        public static void SetCenterParent(Form form, int x, int y, int width, int height)
        {
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(x + (width - form.Width) / 2, y + (height - form.Height) / 2);
        }
    }
}

namespace CommonLib.IManager
{
    public interface IBaseMan
    {
        int OnResponse(RequestObj ResObj);
        int OnEvent(EventObj EvtObj);
        int OnMedia(MediaObj MedObj);
    }

    /// <summary>
    /// A link to one manager (m_BaseMan, of type m_nManType), held by the manager m_nDestManType.
    /// </summary>
    public abstract class IManInput
    {
        public MAN_TYPE m_nManType;
        public MAN_TYPE m_nDestManType;
        public IBaseMan m_BaseMan;

        public abstract int OnResponse(RequestObj ResObj);
        public abstract int OnEvent(EventObj EvtObj);
        public abstract int OnMedia(MediaObj MedObj);

        /// <summary>
        /// Hands the request to the manager this link stands for.
        /// </summary>
        public int Request(ref RequestObj ReqObj)
        {
            return ((BaseFormMan)m_BaseMan).Request(ref ReqObj);
        }
    }
}
