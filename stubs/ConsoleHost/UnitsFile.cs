// Part of the console stand-in: reads the units file into the data center.
// A line is "KIND|uuid|name|parent uuid|fields…"; '#' starts a comment:
//   GROUP|uuid|name|permission                     the user group (becomes the current one)
//   SITE|uuid|name|parent                          TRAN, ALARMIN, ALARMOUT likewise
//   RECORDER|uuid|name|parent|RECORDER_TYPE|CONNECTED or DISCONNECTED
//   CAMERA|uuid|name|parent|CHANNEL_SUB_TYPE|PTZ or NOPTZ
//   NODE|CHANNEL_TYPE|uuid|parent uuid             an entry of the current group's site table
using System;
using System.IO;
using CommonLib;
using CommonLib.Channels;

namespace ConsoleHost
{
    public static class UnitsFile
    {
        public static void Load(string path, DataCenter center)
        {
            center.Clear();
            SiteTable table = null;
            foreach (string line in File.ReadAllLines(path))
            {
                string text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#"))
                {
                    continue;
                }

                string[] f = text.Split('|');
                switch (f[0])
                {
                    case "GROUP":
                        UserGroup group = new UserGroup() { Uuid = Guid.Parse(f[1]) };
                        group.m_nPermission = (UserGroup.PermissionType)Enum.Parse(typeof(UserGroup.PermissionType), f[3]);
                        table = new SiteTable();
                        center.UserGroupUuid = group.Uuid;
                        center.SetConfig(group.Uuid, group);
                        center.SetSiteTable(group.Uuid, table);
                        break;
                    case "NODE":
                        table.List.Add(new SiteTable.ChannelNode()
                        {
                            m_nChannelType = (CHANNEL_TYPE)Enum.Parse(typeof(CHANNEL_TYPE), f[1]),
                            m_Uuid = Guid.Parse(f[2]),
                            m_LParentUuid = Guid.Parse(f[3])
                        });
                        break;
                    case "RECORDER":
                        center.AddChannel(Fill(new Recorder()
                        {
                            RecorderType = (RECORDER_TYPE)Enum.Parse(typeof(RECORDER_TYPE), f[4]),
                            Status = f[5] == "CONNECTED" ? (long)Device_Status.DEVICE_STATUS_CONNECTED : 0
                        }, f));
                        break;
                    case "CAMERA":
                        bool ptz = f[5] == "PTZ";
                        center.AddChannel(Fill(new Camera()
                        {
                            ChannelSubType = (CHANNEL_SUB_TYPE)Enum.Parse(typeof(CHANNEL_SUB_TYPE), f[4]),
                            Capability = ptz ? (long)Capablilty.CAPABLITY_PTZ_CONTROL : 0,
                            m_nPtzCap = ptz ? PTZ_CAP_TYPE.SUPPORTED : PTZ_CAP_TYPE.NOT_SUPPORTED
                        }, f));
                        break;
                    default:
                        center.AddChannel(Fill(new BaseUnit(), f));
                        break;
                }
            }
        }

        private static BaseUnit Fill(BaseUnit unit, string[] f)
        {
            unit.ChannelType = (CHANNEL_TYPE)Enum.Parse(typeof(CHANNEL_TYPE), f[0]);
            unit.Uuid = Guid.Parse(f[1]);
            unit.Name = f[2];
            unit.ParentUuid = f[3].Length > 0 ? Guid.Parse(f[3]) : Guid.Empty;
            return unit;
        }
    }
}
