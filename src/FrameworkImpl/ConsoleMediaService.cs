/*
 * Lets extensions show and close video, drive PTZ and fetch thumbnails by forwarding each call to
 * a PluginViewForm and translating enumerations between the SDK's types and CommonLib's.
 * SetPluginViewForm has to run before any other method, since every call dereferences that form.
 * PTZ commands and actions are mapped SDK to CommonLib on the way in, and result codes are mapped
 * CommonLib to SDK on the way out, all through fixed dictionaries.
 */
using System;
using System.Collections.Generic;

using System.Reflection;
using System.ComponentModel.Composition;
using Stw.Ssm.Common.Types;
using CommonLib;

using Stw.Ssm.Core.Runtime.ExtensionManager;
using System.Windows.Forms;

namespace DllPluginViewMan.FrameworkImpl
{
    public class ConsoleMediaService : Stw.Ssm.Sdk.Extension.Services.ExtensionMediaService
    {
        private PluginViewForm pluginViewForm;

        /// <summary>
        /// Translates the form's result codes into SDK codes; the dictionary indexer throws
        /// KeyNotFoundException for any code not listed, so each code the form can return needs an
        /// entry here.
        /// </summary>
        private IDictionary<CommonLib.RES_CODE, Stw.Ssm.Common.Types.RES_CODE> resCodeMapping = new Dictionary<CommonLib.RES_CODE, Stw.Ssm.Common.Types.RES_CODE>()
        {
            {CommonLib.RES_CODE.RES_SUCCESS, Stw.Ssm.Common.Types.RES_CODE.RESPONSE_SUCCESS},
            {CommonLib.RES_CODE.WARNING_WRONG_USER_INFO, Stw.Ssm.Common.Types.RES_CODE.WRONG_USER_INFO},
            {CommonLib.RES_CODE.WARNING_INVALID_USER, Stw.Ssm.Common.Types.RES_CODE.INVALID_USER},
            {CommonLib.RES_CODE.WARNING_CANNOT_LOGIN, Stw.Ssm.Common.Types.RES_CODE.CANNOT_LOGIN},
            {CommonLib.RES_CODE.WARNING_ACCESS_DENIED, Stw.Ssm.Common.Types.RES_CODE.ACCESS_DENIED},
            {CommonLib.RES_CODE.ERROR_INVALID_CHANNEL, Stw.Ssm.Common.Types.RES_CODE.INVALID_CHANNEL},
            {CommonLib.RES_CODE.REQUEST_NEGOTIATION_COMPLETE, Stw.Ssm.Common.Types.RES_CODE.NEGOTIATION_COMPLETE}
        };

        /// <summary>
        /// Only three commands are mapped; any other SDK command throws KeyNotFoundException before
        /// the form is called.
        /// </summary>
        private Dictionary<Stw.Ssm.Common.Types.PTZ_COMMAND, CommonLib.PTZ_COMMAND> ptzCommandMapping = new Dictionary<Stw.Ssm.Common.Types.PTZ_COMMAND, CommonLib.PTZ_COMMAND>()
        {
            {Stw.Ssm.Common.Types.PTZ_COMMAND.NONE, CommonLib.PTZ_COMMAND.NONE},
            {Stw.Ssm.Common.Types.PTZ_COMMAND.MOTION, CommonLib.PTZ_COMMAND.MOTION},
            {Stw.Ssm.Common.Types.PTZ_COMMAND.THREED, CommonLib.PTZ_COMMAND.THREED}
        };

        /// <summary>
        /// Pairs are matched by meaning rather than always by identical member name, so check both
        /// enumerations when adding an action.
        /// </summary>
        private Dictionary<Stw.Ssm.Common.Types.PTZ_ACTION, CommonLib.PTZ_ACTION> ptzActionMapping = new Dictionary<Stw.Ssm.Common.Types.PTZ_ACTION, CommonLib.PTZ_ACTION>()
        {
            {Stw.Ssm.Common.Types.PTZ_ACTION.NONE, CommonLib.PTZ_ACTION.NONE},
            {Stw.Ssm.Common.Types.PTZ_ACTION.MOVE_UP, CommonLib.PTZ_ACTION.MOVE_UP},
            {Stw.Ssm.Common.Types.PTZ_ACTION.MOVE_DOWN, CommonLib.PTZ_ACTION.MOVE_DOWN},
            {Stw.Ssm.Common.Types.PTZ_ACTION.MOVE_LEFT, CommonLib.PTZ_ACTION.MOVE_LEFT},
            {Stw.Ssm.Common.Types.PTZ_ACTION.MOVE_RIGHT, CommonLib.PTZ_ACTION.MOVE_RIGHT},
            {Stw.Ssm.Common.Types.PTZ_ACTION.MOVE_UPLEFT, CommonLib.PTZ_ACTION.MOVE_UPLEFT},
            {Stw.Ssm.Common.Types.PTZ_ACTION.MOVE_UPRIGHT, CommonLib.PTZ_ACTION.MOVE_UPRIGHT},
            {Stw.Ssm.Common.Types.PTZ_ACTION.MOVE_DOWNRIGHT, CommonLib.PTZ_ACTION.MOVE_DOWNRIGHT},
            {Stw.Ssm.Common.Types.PTZ_ACTION.MOVE_DOWNLEFT, CommonLib.PTZ_ACTION.MOVE_DOWNLEFT},
            {Stw.Ssm.Common.Types.PTZ_ACTION.MOVE_ABLOLUTE, CommonLib.PTZ_ACTION.MOVE_ABSOLUTE},
            {Stw.Ssm.Common.Types.PTZ_ACTION.ZOOM_OUT, CommonLib.PTZ_ACTION.ZOOM_OUT},
            {Stw.Ssm.Common.Types.PTZ_ACTION.SPEED_UP, CommonLib.PTZ_ACTION.SPEED_UP},
            {Stw.Ssm.Common.Types.PTZ_ACTION.SPEED_DOWN, CommonLib.PTZ_ACTION.SPEED_DOWN},
            {Stw.Ssm.Common.Types.PTZ_ACTION.STOP, CommonLib.PTZ_ACTION.STOP},
            {Stw.Ssm.Common.Types.PTZ_ACTION.PRESET, CommonLib.PTZ_ACTION.PRESET},
            {Stw.Ssm.Common.Types.PTZ_ACTION.PATTERN_RUN, CommonLib.PTZ_ACTION.PATTERN_RUN},
            {Stw.Ssm.Common.Types.PTZ_ACTION.FOCUS_FAR, CommonLib.PTZ_ACTION.FOCUX_FAR},
            {Stw.Ssm.Common.Types.PTZ_ACTION.ZOOM_IN, CommonLib.PTZ_ACTION.ZOOM_IN},
            {Stw.Ssm.Common.Types.PTZ_ACTION.FOCUS_NEAR, CommonLib.PTZ_ACTION.FOCUS_NEAR},
            {Stw.Ssm.Common.Types.PTZ_ACTION.IRIS_CLOSE, CommonLib.PTZ_ACTION.IRIS_CLOSE},
            {Stw.Ssm.Common.Types.PTZ_ACTION.IRIS_OPEN, CommonLib.PTZ_ACTION.IRIS_OPEN}
        };

        public void SetPluginViewForm(PluginViewForm pluginViewForm)
        {
            this.pluginViewForm = pluginViewForm;
        }

        public override uint ShowVideo(System.IntPtr pRenderingControl, System.Guid cameraId, bool isHighProfile)
        {
            // GetCallingAssembly gives the assembly whose code called this method, so the form
            // receives the file location of the calling extension.
            return pluginViewForm.ShowVideo(pRenderingControl, cameraId, isHighProfile, System.Reflection.Assembly.GetCallingAssembly().Location);
        }

        public override uint ShowVideo(Guid cameraId, bool isHighProfile)
        {
            // The overload without a rendering control passes the same calling-assembly location
            // to the form.
            return pluginViewForm.ShowVideo(cameraId, isHighProfile, System.Reflection.Assembly.GetCallingAssembly().Location);
        }

        public override Stw.Ssm.Common.Types.RES_CODE CloseVideo(uint mediaId)
        {
            return resCodeMapping[pluginViewForm.CloseVideo(mediaId)];
        }

        public override Stw.Ssm.Common.Types.RES_CODE PerformPtzAction(Guid cameraId, Stw.Ssm.Common.Types.PTZ_COMMAND command, Stw.Ssm.Common.Types.PTZ_ACTION action, int param)
        {
            // Both input mappings run before the form call, so an unmapped command or action
            // throws without reaching the camera.
            return resCodeMapping[pluginViewForm.PerformPtzAction(cameraId, ptzCommandMapping[command],
                ptzActionMapping[action], param)];
        }

        public override Stw.Ssm.Common.Types.RES_CODE RequestThumbnail(Guid cameraID, DateTime thumbnailTime)
        {
            return resCodeMapping[pluginViewForm.RequestThumbnail(cameraID, thumbnailTime)];
        }

        public override Stw.Ssm.Common.Types.RES_CODE GetThumbnailImage(out Guid cameraID, out DateTime thumbnailTime, out byte[] thumbnailImage)
        {
            // The out values come straight from the form; only the result code is translated.
            return resCodeMapping[pluginViewForm.GetThumbnailImage(out cameraID, out thumbnailTime, out thumbnailImage)];
        }
    }
}
