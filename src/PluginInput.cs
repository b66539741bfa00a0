/*
 * Relays callbacks from the manager layer to a PluginViewForm, which is reached through its
 * IBaseMan, BaseFormMan and PluginViewForm casts. Two media playback response commands and one
 * export-file event are always posted with BeginInvoke. Other responses, and all events, are
 * pushed into the form's message queue when the caller is off the form's thread, and otherwise
 * handled directly with the handler's result returned. Media callbacks pass straight through on
 * the calling thread. The constructor tags the source as PLUGIN_VIEW_MAN and records the
 * destination type.
 */
using System.Windows.Forms;
using System;
using CommonLib;
using CommonLib.IManager;

namespace DllPluginViewMan
{
        /// <summary>
        /// 메시지 전달시 외부 프로세스에 전달하는 정보를 담고 있다.
        /// </summary>
        public class PluginInput : CommonLib.IManager.IManInput
        {
            /// <summary>
            /// 생성자
            /// </summary>
            /// <param name="IMan"></param>
            /// <param name="nDestManType"></param>
            public PluginInput(IBaseMan IMan, MAN_TYPE nDestManType)
            {
                // The source type is fixed to PLUGIN_VIEW_MAN regardless of the argument; only the
                // destination comes from the caller.
                m_nManType = MAN_TYPE.PLUGIN_VIEW_MAN;
                m_nDestManType = nDestManType;
                // The object must be a PluginViewForm and a BaseFormMan, because the callbacks
                // cast it to both; any other type throws InvalidCastException there.
                m_BaseMan = IMan;
            }

            /// <summary>
            /// Manager와 서버와 Response방식 인터페이스(Callback)
            /// </summary>
            /// <param name="ResObj"></param>
            /// <returns></returns>
            public override Int32 OnResponse(RequestObj ResObj)
            {
                switch (ResObj.m_nCommand)
                {
                    ////////////////////////////////////////////////////////////////////////////////////////
                    // 비디오 파일 재생 관련
                    ////////////////////////////////////////////////////////////////////////////////////////
                    case REQ_TYPE.RES_MEDIA_RECORD_PLAY_START:
                    // These three commands are posted even when already on the form's thread, so
                    // the handler runs later from the message loop.
                    case REQ_TYPE.RES_MEDIA_RECORD_PLAY_STOP:
                    case REQ_TYPE.EVT_READ_END_EXPORT_FILE:
                        ((PluginViewForm)m_BaseMan).BeginInvoke((Action<RequestObj>)((res) =>
                        {
                            m_BaseMan.OnResponse(res);
                        }), ResObj);
                        // Returns 0 at once; the handler's own result is never reported back.
                        return 0;
                    default:
                        break;
                }

                // InvokeRequired is true when the calling thread did not create the form's handle,
                // so the message is queued instead of touching the form.
                if (((PluginViewForm)m_BaseMan).InvokeRequired == true)
                {
                    ((BaseFormMan)m_BaseMan).PushMessage(ResObj);
                    return 0;
                }
                else
                {
                    // On the form's thread the handler runs synchronously and its return value is
                    // passed back.
                    return m_BaseMan.OnResponse(ResObj);
                }
            }

            /// <summary>
            /// Manager와 서버와 Event방식 인터페이스(Callback)
            /// </summary>
            /// <param name="EvtObj">요청 객체</param>
            /// <returns></returns>
            public override Int32 OnEvent(EventObj EvtObj)
            {
                // Events use the same thread check as responses, with no commands singled out for
                // BeginInvoke.
                if (((PluginViewForm)m_BaseMan).InvokeRequired == true)
                {
                    ((BaseFormMan)m_BaseMan).PushMessage(EvtObj);
                    return 0;
                }
                else
                {
                    return m_BaseMan.OnEvent(EvtObj);
                }
            }

            /// <summary>
            /// Manager와 서버와 Media방식 인터페이스(Callback)
            /// </summary>
            /// <param name="MedObj">요청 객체</param>
            /// <returns></returns>
            public override Int32 OnMedia(MediaObj MedObj)
            {
                // No thread marshaling happens here, so the handler runs on whatever thread
                // delivered the media.
                return m_BaseMan.OnMedia(MedObj);
            }
        }
}
