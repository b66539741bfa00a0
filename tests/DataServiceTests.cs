/*
 * Checks the data service that plug-ins get. Compose loads the units, composes ConsoleDataService
 * through MEF and, unless told not to, hands it the DataCenter singleton as its unit center. The
 * tests then read its lists: device lookups for units that are not recorders, every list with no
 * unit center, and camera lists that follow the current user group's site table, which the last
 * test changes on the singleton in place.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using CommonLib.Channels;
using DllPluginViewMan.FrameworkImpl;
using Stw.Ssm.Runtime.Util.ModelAdapters;
using Stw.Ssm.Sdk.Extension.Services;
using Xunit;

namespace ViewerTests
{
    /// <summary>
    /// The rules of the units service, on the sample units file.
    /// </summary>
    public class DataServiceTests
    {
        /// <summary>
        /// HeadOffice is used as a site and ServerRoom as a camera; neither is a recorder, which
        /// the device lookups below rely on.
        /// </summary>
        private static readonly Guid HeadOffice = Guid.Parse("10000000-0000-0000-0000-000000000001");
        private static readonly Guid ServerRoom = Guid.Parse("30000000-0000-0000-0000-000000000003");

        private static ConsoleDataService Compose(bool withCenter = true)
        {
            Viewer.LoadUnits();
            // GetExportedValue throws unless the catalog yields exactly one export of
            // ExtensionDataService.
            CompositionContainer container = new CompositionContainer(new TypeCatalog(typeof(ConsoleDataService), typeof(ModelAdapter)));
            ConsoleDataService service = (ConsoleDataService)container.GetExportedValue<ExtensionDataService>();
            // With withCenter false the service never gets a unit center.
            if (withCenter)
            {
                service.SetUnitCenter(DataCenter.GetInstance());
            }
            return service;
        }

        [Fact]
        public void CamerasByDeviceOnlyForRecorders()
        {
            ConsoleDataService service = Compose();
            Assert.Empty(service.GetCamerasByDevice(HeadOffice));
            Assert.Empty(service.GetCamerasByDevice(ServerRoom));
            Assert.Empty(service.GetCamerasByDevice(Guid.NewGuid()));
        }

        [Fact]
        public void EveryListIsEmptyWithoutUnitCenter()
        {
            ConsoleDataService service = Compose(withCenter: false);
            Assert.Empty(service.GetSites());
            Assert.Empty(service.GetCameras());
            Assert.Empty(service.GetCamerasBySite(HeadOffice));
            Assert.Empty(service.GetCamerasByDevice(HeadOffice));
            Assert.Empty(service.GetDevices());
            Assert.Empty(service.GetAlarmIns());
            Assert.Empty(service.GetAlarmOuts());
            Assert.Empty(service.GetTransactionServers());
        }

        [Fact]
        public void AssignedCamerasFollowTheCurrentUserGroup()
        {
            ConsoleDataService service = Compose();
            // Until the group below gets a site table listing it, Server room is not among the
            // cameras.
            Assert.DoesNotContain("Server room", service.GetCameras().Select(camera => camera.Name));

            DataCenter center = DataCenter.GetInstance();
            SiteTable table = new SiteTable();
            table.List.Add(new SiteTable.ChannelNode() { m_nChannelType = CHANNEL_TYPE.CAMERA, m_Uuid = ServerRoom, m_LParentUuid = HeadOffice });
            // A new group ID whose table holds one camera node under HeadOffice makes Server room
            // the only camera, both in the full list and under that site.
            center.UserGroupUuid = Guid.NewGuid();
            center.SetSiteTable(center.UserGroupUuid, table);

            Assert.Equal(new[] { "Server room" }, service.GetCameras().Select(camera => camera.Name));
            Assert.Equal(new[] { "Server room" }, service.GetCamerasBySite(HeadOffice).Select(camera => camera.Name));

            Guid group = center.UserGroupUuid;
            // With Guid.Empty as the group no camera is listed; restoring the ID brings Server
            // room back, so each call reads the current group afresh.
            center.UserGroupUuid = Guid.Empty;
            Assert.Empty(service.GetCameras());
            center.UserGroupUuid = group;
            Assert.Equal(new[] { "Server room" }, service.GetCameras().Select(camera => camera.Name));
        }
    }
}
