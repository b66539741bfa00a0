// Stand-in for the console's CommonLib.Channels and CommonLib.Control: the units the console knows,
// the data center that holds them (filled by the host stand-in), and the control messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonLib.Channels
{
    public enum CHANNEL_TYPE { SITE, RECORDER, CAMERA, ALARMIN, ALARMOUT, TRAN }

    public enum CHANNEL_SUB_TYPE { NONE, NETWORK_POLARIS_PLATFORM, NETWORK_DRECT_COMM, NETWORK_ONVIF }

    public enum RECORDER_TYPE { POLARIS_DREC, GENERIC_NVR }

    public class BaseUnit : BaseObj
    {
        public Guid Uuid;
        public Guid ParentUuid;
        public string Name;
        public CHANNEL_TYPE ChannelType;
    }

    public class Camera : BaseUnit
    {
        public Int64 Capability;
        public CHANNEL_SUB_TYPE ChannelSubType;
        public PTZ_CAP_TYPE m_nPtzCap;
    }

    public class Recorder : BaseUnit
    {
        public RECORDER_TYPE RecorderType;
        public Int64 Status;
    }

    public class UserGroup
    {
        [Flags]
        public enum PermissionType { NONE = 0, CAM_POSITION_CONTROL = 1 }

        public Guid Uuid;
        public PermissionType m_nPermission;
    }

    /// <summary>
    /// The units a user group sees, each under its parent.
    /// </summary>
    public class SiteTable
    {
        public class ChannelNode
        {
            public CHANNEL_TYPE m_nChannelType;
            public Guid m_Uuid;
            public Guid m_LParentUuid;
        }

        public List<ChannelNode> List = new List<ChannelNode>();
    }

    public class DataCenter
    {
        private static readonly DataCenter s_instance = new DataCenter();

        private readonly List<BaseUnit> m_lstChannel = new List<BaseUnit>();
        private readonly Dictionary<Guid, object> m_dicConfig = new Dictionary<Guid, object>();
        private readonly Dictionary<Guid, SiteTable> m_dicSiteTable = new Dictionary<Guid, SiteTable>();

        public Guid UserGroupUuid;

        public static DataCenter GetInstance()
        {
            return s_instance;
        }

        public void Clear()
        {
            m_lstChannel.Clear();
            m_dicConfig.Clear();
            m_dicSiteTable.Clear();
            UserGroupUuid = Guid.Empty;
        }

        public void AddChannel(BaseUnit unit)
        {
            m_lstChannel.Add(unit);
        }

        public void SetConfig(Guid uuid, object config)
        {
            m_dicConfig[uuid] = config;
        }

        public void SetSiteTable(Guid groupId, SiteTable table)
        {
            m_dicSiteTable[groupId] = table;
        }

        /// <summary>
        /// Every unit, parents before their children.
        /// </summary>
        public List<BaseUnit> GetChannelList()
        {
            return m_lstChannel.ToList();
        }

        public List<BaseUnit> GetChannelList(CHANNEL_TYPE type)
        {
            return m_lstChannel.FindAll(unit => unit.ChannelType == type);
        }

        public BaseUnit GetChannel(Guid uuid)
        {
            return m_lstChannel.Find(unit => unit.Uuid == uuid);
        }

        public List<BaseUnit> GetChannelsByParentUuid(Guid parentUuid)
        {
            return m_lstChannel.FindAll(unit => unit.ParentUuid == parentUuid);
        }

        public Guid GetParentUuid(Guid uuid)
        {
            BaseUnit unit = GetChannel(uuid);
            return unit == null ? Guid.Empty : unit.ParentUuid;
        }

        public BaseUnit GetParentChannel(Guid uuid)
        {
            return GetChannel(GetParentUuid(uuid));
        }

        public object GetConfig(Guid uuid)
        {
            object config;
            return m_dicConfig.TryGetValue(uuid, out config) ? config : null;
        }

        public SiteTable GetSiteTable(Guid groupId)
        {
            SiteTable table;
            return m_dicSiteTable.TryGetValue(groupId, out table) ? table : null;
        }
    }
}

namespace CommonLib.Channels.Entities
{
    // Only keeps the namespace that the viewer imports; the console's entity types are not used.
    internal static class EntitiesNamespace
    {
    }
}

namespace CommonLib.Control
{
    public class MediaReq
    {
        public Guid Uuid;
        public Guid ParentUuid;
        public uint m_nMediaID;
        public PROFILE_TYPE m_nProfileType;
        public STREAM_TYPE m_nStreamType;
    }

    public class Thumbnail
    {
        public Guid Uuid;
        public Guid ParentUuid;
        public uint m_nUTC;
        public byte[] m_btImage;
    }

    public class PtzCtrl
    {
        public class ListItem
        {
            public uint m_nIndex;
        }

        public Guid Uuid;
        public Guid ParentUuid;
        public PTZ_COMMAND m_nCommand;
        public PTZ_ACTION m_nAction;
        public int m_nSpeed;
        public List<ListItem> m_lstItem = new List<ListItem>();
    }
}
