// Stand-in for the extension SDK: the plug-in base, the two services the console offers plug-ins,
// and the SDK's types. Exported to MEF by inheritance, so the console's implementations and every
// plug-in are found in the composer's catalog.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Stw.Ssm.Common.Types;
using Stw.Ssm.Common.Types.Units;

namespace Stw.Ssm.Common.Types
{
    public enum RES_CODE
    {
        RESPONSE_SUCCESS, WRONG_USER_INFO, INVALID_USER, CANNOT_LOGIN, ACCESS_DENIED, INVALID_CHANNEL, NEGOTIATION_COMPLETE
    }

    public enum PTZ_COMMAND { NONE, MOTION, THREED }

    public enum PTZ_ACTION
    {
        NONE, MOVE_DOWNLEFT, MOVE_ABLOLUTE, ZOOM_OUT, SPEED_UP, SPEED_DOWN, STOP, PRESET, PATTERN_RUN,
        FOCUS_FAR, ZOOM_IN, FOCUS_NEAR, IRIS_CLOSE, IRIS_OPEN,
        MOVE_UP, MOVE_DOWN, MOVE_LEFT, MOVE_RIGHT, MOVE_UPLEFT, MOVE_UPRIGHT, MOVE_DOWNRIGHT
    }

    /// <summary>
    /// Numbered as the console numbers its languages.
    /// </summary>
    public enum LANGUAGE_TYPE { ENGLISH = 0, KOREAN = 1 }
}

namespace Stw.Ssm.Common.Types.Units
{
    public abstract class SsmUnit
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid ParentId { get; set; }
    }

    public class SsmSite : SsmUnit { }
    public class SsmCamera : SsmUnit { }
    public class SsmDevice : SsmUnit { }
    public class SsmAlarmIn : SsmUnit { }
    public class SsmAlarmOut : SsmUnit { }
    public class SsmTransactionServer : SsmUnit { }
}

namespace Stw.Ssm.Common.Types.Gis
{
    // Only keeps the namespace that the viewer imports; no GIS type is used.
    internal static class GisNamespace
    {
    }
}

namespace Stw.Ssm.Sdk.Extension
{
    /// <summary>
    /// The control an extension derives from. The console hands it its settings, starts and stops it,
    /// and passes it the frames of the streams it opened.
    /// </summary>
    [InheritedExport(typeof(Plugin))]
    public abstract class Plugin : UserControl
    {
        /// <summary>
        /// The plug-in's file: the key the console knows it by.
        /// </summary>
        public string Path { get { return GetType().Assembly.Location; } }

        public string ID { get; set; }
        public string Password { get; set; }
        public string IP { get; set; }
        public string Port { get; set; }
        public string CustomizingText { get; set; }

        public virtual void OnStart()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnMediaReceived(uint mediaId, byte[] data)
        {
        }
    }
}

namespace Stw.Ssm.Sdk.Extension.Services
{
    [InheritedExport(typeof(ExtensionDataService))]
    public abstract class ExtensionDataService
    {
        public abstract List<SsmSite> GetSites();
        public abstract List<SsmAlarmIn> GetAlarmIns();
        public abstract List<SsmAlarmOut> GetAlarmOuts();
        public abstract List<SsmCamera> GetCameras();
        public abstract List<SsmCamera> GetCamerasBySite(Guid siteId);
        public abstract List<SsmCamera> GetCamerasByDevice(Guid deviceId);
        public abstract List<SsmDevice> GetDevices();
        public abstract List<SsmTransactionServer> GetTransactionServers();
        public abstract LANGUAGE_TYPE GetCurrentLanguage();
    }

    [InheritedExport(typeof(ExtensionMediaService))]
    public abstract class ExtensionMediaService
    {
        public abstract uint ShowVideo(IntPtr pRenderingControl, Guid cameraId, bool isHighProfile);
        public abstract uint ShowVideo(Guid cameraId, bool isHighProfile);
        public abstract RES_CODE CloseVideo(uint mediaId);
        public abstract RES_CODE PerformPtzAction(Guid cameraId, PTZ_COMMAND command, PTZ_ACTION action, int param);
        public abstract RES_CODE RequestThumbnail(Guid cameraID, DateTime thumbnailTime);
        public abstract RES_CODE GetThumbnailImage(out Guid cameraID, out DateTime thumbnailTime, out byte[] thumbnailImage);
    }
}
