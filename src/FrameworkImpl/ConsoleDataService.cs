/*
 * Answers the host's data queries by reading channel lists from a DataCenter and converting each
 * BaseUnit into its SDK unit through the imported ModelAdapter. SetUnitCenter has to run before
 * queries can return anything; until then, or when a lookup yields null, each list query returns
 * an empty list. Each list query catches exceptions, logs the message and stack trace, and returns
 * whatever it had collected before the failure. GetCameras and GetCamerasByDevice filter through
 * IsAssigned, which caches the camera ids from the current user group's site table and rebuilds
 * that cache when the group id changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Stw.Ssm.Runtime.Util.ModelAdapters;
using CommonLib;
using System.Diagnostics;
using CommonLib.Channels;
using Stw.Ssm.Common.Types.Units;
using Stw.Ssm.Common.Types;
using LogLib;

namespace DllPluginViewMan.FrameworkImpl
{
    public class ConsoleDataService : Stw.Ssm.Sdk.Extension.Services.ExtensionDataService
    {
        /// <summary>
        /// Source of every channel list and site table; it stays null until SetUnitCenter supplies
        /// one, and queries return empty lists while it is null.
        /// </summary>
        private DataCenter unitCenter = null;
        /// <summary>
        /// Filled by MEF composition through the Import attribute; while it is unset GetSsmUnit
        /// returns null for every unit, so every query yields an empty list.
        /// </summary>
        [Import]
        private ModelAdapter modelAdapter;
        /// <summary>
        /// Camera ids taken from the current user group's site table; null means IsAssigned must
        /// rebuild it on its next call.
        /// </summary>
        private List<System.Guid> assignedCamera;

        public void SetUnitCenter(DataCenter center)
        {
            // A null center is only traced, not rejected, so it still replaces any earlier center
            // and later queries fall back to empty lists.
            if (center == null)
            {
                Trace.WriteLine("ConsoleDataService center was null");
            }

            this.unitCenter = center;
        }

        public override List<SsmSite> GetSites()
        {
            List<SsmSite> siteList = new List<SsmSite>();
            try
            {
                if (unitCenter != null)
                {
                    // Each channel is converted on its own, so a unit the adapter cannot convert
                    // (null) is skipped rather than ending the loop.
                    List<BaseUnit> sites = unitCenter.GetChannelList(CHANNEL_TYPE.SITE);

                    if (sites != null)
                    {
                        foreach (BaseUnit s in sites)
                        {
                            // The direct cast throws if the adapter returns another SsmUnit
                            // subtype; the catch below then ends the loop, and sites added before
                            // it are still returned.
                            SsmSite site = (SsmSite)GetSsmUnit(s);
                            if (site != null)
                            {
                                siteList.Add(site);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, "Exception in GetSites()");
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.Message);
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.StackTrace);
            }
            return siteList;
        }

        public override List<SsmAlarmIn> GetAlarmIns()
        {
            List<SsmAlarmIn> alarmInList = new List<SsmAlarmIn>();

            try
            {
                if (unitCenter != null)
                {
                    List<BaseUnit> alarms = unitCenter.GetChannelList(CHANNEL_TYPE.ALARMIN);

                    if (alarms != null)
                    {
                        foreach (BaseUnit a in alarms)
                        {
                            // Same pattern as GetSites: a null conversion is skipped, a cast
                            // failure ends the loop with the items gathered so far.
                            SsmAlarmIn alarmIn = (SsmAlarmIn)GetSsmUnit(a);
                            if (alarmIn != null)
                            {
                                alarmInList.Add(alarmIn);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, "Exception in GetAlarmsIn()");
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.Message);
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.StackTrace);
            }

            return alarmInList;
        }

        public override List<SsmAlarmOut> GetAlarmOuts()
        {
            List<SsmAlarmOut> alarmOutList = new List<SsmAlarmOut>();

            try
            {
                if (unitCenter != null)
                {
                    List<BaseUnit> alarms = unitCenter.GetChannelList(CHANNEL_TYPE.ALARMOUT);

                    if (alarms != null)
                    {
                        foreach (BaseUnit a in alarms)
                        {
                            SsmAlarmOut alarmOut = (SsmAlarmOut)GetSsmUnit(a);
                            if (alarmOut != null)
                            {
                                alarmOutList.Add(alarmOut);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, "Exception in GetAlarmsOut()");
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.Message);
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.StackTrace);
            }

            return alarmOutList;
        }
        
        public override List<SsmCamera> GetCameras()
        {
            List<SsmCamera> cameraList = new List<SsmCamera>();

            try
            {
                if (unitCenter != null)
                {
                    // Unlike the other unit types, cameras are also filtered by the current user
                    // group's assignment.
                    List<BaseUnit> cameras = unitCenter.GetChannelList(CHANNEL_TYPE.CAMERA);

                    if (cameras != null)
                    {
                        foreach (BaseUnit c in cameras)
                        {
                            // Only cameras in the current user group's site table pass; the first
                            // call here builds that cache.
                            if (IsAssigned(c))
                            {
                                SsmCamera camera = (SsmCamera)GetSsmUnit(c);
                                if (camera != null)
                                {
                                    cameraList.Add(camera);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, "Exception in GetCameras()");
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.Message);
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.StackTrace);
            }

            return cameraList;
        }

        public override List<SsmCamera> GetCamerasBySite(Guid siteId)
        {
            List<SsmCamera> cameraList = new List<SsmCamera>();

            try
            {
                if (unitCenter != null)
                {
                    // The site table for the current user group lists each channel with its parent
                    // id, so a camera belongs to the site when its parent uuid equals siteId;
                    // cameras taken from this table are the ones IsAssigned would accept for the
                    // same group.
                    SiteTable table = unitCenter.GetSiteTable(unitCenter.UserGroupUuid);
                    if (table != null)
                    {
                        foreach (SiteTable.ChannelNode node in table.List)
                        {
                            if (node.m_nChannelType == CHANNEL_TYPE.CAMERA && node.m_LParentUuid == siteId)
                            {
                                // The as-cast skips a unit that is not a camera instead of
                                // throwing, unlike the direct casts in the other queries.
                                SsmCamera camera = GetSsmUnit(unitCenter.GetChannel(node.m_Uuid)) as SsmCamera;
                                if (camera != null)
                                {
                                    cameraList.Add(camera);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, "Exception in GetCamerasBySite()");
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.Message);
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.StackTrace);
            }

            return cameraList;
        }

        public override List<SsmCamera> GetCamerasByDevice(Guid deviceId)
        {
            List<SsmCamera> cameraList = new List<SsmCamera>();

            try
            {
                // The device must exist and be exactly a Recorder; the exact type comparison
                // rejects subclasses of Recorder, and any other id gives an empty list.
                BaseUnit recorder = unitCenter.GetChannel(deviceId);

                if (recorder != null && recorder.GetType() == typeof(Recorder))
                {
                    if (unitCenter != null)
                    {
                        // Children of the recorder may include channels of other types, hence the
                        // camera type check below.
                        List<BaseUnit> cams = unitCenter.GetChannelsByParentUuid(deviceId);

                        if (cams != null)
                        {
                            foreach (BaseUnit camera in cams)
                            {
                                if (camera.ChannelType == CHANNEL_TYPE.CAMERA && IsAssigned(camera))
                                {
                                    SsmCamera ssmCamera = (SsmCamera)GetSsmUnit(camera);
                                    if (ssmCamera != null)
                                    {
                                        cameraList.Add(ssmCamera);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, "Exception in GetCamerasByDevice()");
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.Message);
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.StackTrace);
            }

            return cameraList;
        }

        public override List<SsmDevice> GetDevices()
        {
            List<SsmDevice> deviceList = new List<SsmDevice>();

            try
            {
                if (unitCenter != null)
                {
                    // Devices are the RECORDER channels; each is converted to an SsmDevice.
                    List<BaseUnit> devices = unitCenter.GetChannelList(CHANNEL_TYPE.RECORDER);
                    if (devices != null)
                    {
                        foreach (BaseUnit r in devices)
                        {
                            SsmDevice device = (SsmDevice)GetSsmUnit(r);
                            if (device != null)
                            {
                                deviceList.Add(device);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, "Exception in GetDevices()");
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.Message);
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.StackTrace);
            }

            return deviceList;
        }

        public override List<SsmTransactionServer> GetTransactionServers()
        {
            List<SsmTransactionServer> transServerList = new List<SsmTransactionServer>();

            try
            {
                if (unitCenter != null)
                {
                    // Transaction servers are the TRAN channels, converted one by one like the
                    // other unit types.
                    List<BaseUnit> transServers = unitCenter.GetChannelList(CHANNEL_TYPE.TRAN);
                    if (transServers != null)
                    {
                        foreach (BaseUnit t in transServers)
                        {
                            SsmTransactionServer transServer = (SsmTransactionServer)GetSsmUnit(t);
                            if (transServer != null)
                            {
                                transServerList.Add(transServer);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, "Exception in GetTransactionServers()");
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.Message);
                LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.StackTrace);
            }

            return transServerList;
        }

        public override LANGUAGE_TYPE GetCurrentLanguage()
        {
            // Reads the shared Language instance and casts its numeric nLanguageType straight to
            // LANGUAGE_TYPE, so the two are matched by value.
            return (LANGUAGE_TYPE) (Language.GetInstance().nLanguageType);
        }

        /// <summary>
        /// Decides whether a camera belongs to the current user group by looking its Uuid up in
        /// assignedCamera, rebuilding that list from the group's site table whenever the group has
        /// changed since the last call. Example: after a build for group A, a switch to group B
        /// clears and nulls the list, and the same call reloads B's camera ids before the lookup.
        /// </summary>
        private bool IsAssigned(BaseUnit camera)
        {
            if (camera == null)
            {
                return false;
            }

            // On the first call, before any cache is built, the group is adopted as is, so the
            // change check below does not fire.
            if (this.userGroupID == System.Guid.Empty && this.assignedCamera == null)
            {
                this.userGroupID = unitCenter.UserGroupUuid;
            }

            // Comparing against the center's live group id on every call keeps the cache from
            // answering for a group the user has left.
            if (this.userGroupID != unitCenter.UserGroupUuid)
            {
                this.userGroupID = unitCenter.UserGroupUuid;
                this.assignedCamera.Clear();
                this.assignedCamera = null;
            }

            if (this.assignedCamera == null)
            {
                this.assignedCamera = new List<Guid>();
                SiteTable st = unitCenter.GetSiteTable(this.userGroupID);
                // A missing site table leaves an empty but non-null cache, so every camera is
                // rejected until the group changes.
                if (st != null)
                {
                    foreach (SiteTable.ChannelNode cn in st.List)
                    {
                        if (cn.m_nChannelType == CHANNEL_TYPE.CAMERA)
                        {
                            this.assignedCamera.Add(cn.m_Uuid);
                        }
                    }
                }
            }

            // Exists scans the list linearly, so each call costs time in proportion to the number
            // of cached cameras.
            return this.assignedCamera.Exists(x => x == camera.Uuid);
        }

        /// <summary>
        /// Guid.Empty with no cache marks "no group seen yet".
        /// </summary>
        private System.Guid userGroupID = System.Guid.Empty;

        /// <summary>
        /// Converts through the adapter and returns null when the adapter is not imported, the unit
        /// is null, or the conversion throws; the queries treat null as "skip this unit".
        /// </summary>
        private Stw.Ssm.Common.Types.Units.SsmUnit GetSsmUnit(BaseObj unit)
        {
            if (modelAdapter != null && unit != null)
            {
                try
                {
                    return modelAdapter.GetSsmUnit(unit);
                }
                catch (Exception ex)
                {
                    LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, "Exception in GetSsmUnit()");
                    LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.Message);
                    LogManager.OutputDebugString(SUB_LOG_TYPE.COM, LogLevel.Error, ex.StackTrace);

                    return null;
                }
            }
            return null;
        }
    }
}
