// Stand-in for the console's manager base form: input links, request routing and the message thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using CommonLib.IManager;

namespace CommonLib
{
    public class BaseFormMan : Form, IBaseMan
    {
        private readonly BlockingCollection<object> m_queMessage = new BlockingCollection<object>();
        private Thread m_thrMessage = null;

        public MAN_TYPE m_nManType;
        public SERVICE_STATUS m_nStatus = SERVICE_STATUS.STOPPED;

        /// <summary>
        /// The links to the other managers, each found by the type of the manager it stands for.
        /// </summary>
        public List<IManInput> m_lstInput = new List<IManInput>();

        public IManInput GetInput(MAN_TYPE nManType)
        {
            return m_lstInput.Find(input => input.m_nManType == nManType);
        }

        public void StartMsgThread()
        {
            if (m_thrMessage != null)
            {
                return;
            }

            m_thrMessage = new Thread(MessageLoop) { IsBackground = true, Name = GetType().Name + " messages" };
            m_thrMessage.Start();
        }

        /// <summary>
        /// Queues a response or event; the message thread delivers it on the UI thread.
        /// </summary>
        public void PushMessage(object message)
        {
            m_queMessage.Add(message);
        }

        private void MessageLoop()
        {
            foreach (object message in m_queMessage.GetConsumingEnumerable())
            {
                try
                {
                    // A message that comes before the window exists waits for it.
                    while (!IsHandleCreated && !IsDisposed)
                    {
                        Thread.Sleep(10);
                    }
                    if (IsDisposed)
                    {
                        continue;
                    }

                    Invoke((Action)(() =>
                    {
                        if (message is RequestObj)
                        {
                            OnResponse((RequestObj)message);
                        }
                        else if (message is EventObj)
                        {
                            OnEvent((EventObj)message);
                        }
                    }));
                }
                catch (Exception e) when (e is ObjectDisposedException || e is InvalidOperationException)
                {
                    // The form went while the message waited.
                }
            }
        }

        /// <summary>
        /// Asks the main manager to show or hide a viewer; returns its result code.
        /// </summary>
        public int ShowViewer(MAN_TYPE nManType, bool bShow)
        {
            RequestObj ReqObj = new RequestObj(REQ_TYPE.SHOW_VIEWER);
            ReqObj.m_lstData.Add(new ShowViewer() { m_nManType = nManType, m_bShow = bShow });
            return RequestEx(ref ReqObj, MAN_TYPE.BASE_MAIN);
        }

        public virtual int Request(ref RequestObj ReqObj)
        {
            return RequestEx(ref ReqObj, MAN_TYPE.BASE_MAIN);
        }

        public virtual int RequestEx(ref RequestObj ReqObj, MAN_TYPE nDestManType)
        {
            IManInput input = GetInput(nDestManType);
            if (input == null)
            {
                return -1;
            }

            ReqObj.PushRequestor(m_nManType);
            return input.Request(ref ReqObj);
        }

        public virtual int OnResponse(RequestObj ResObj)
        {
            return 0;
        }

        public virtual int OnEvent(EventObj EvtObj)
        {
            return 0;
        }

        public virtual int OnMedia(MediaObj MedObj)
        {
            return 0;
        }

        public virtual int StartService()
        {
            m_nStatus = SERVICE_STATUS.START_EXECUTED;
            StartMsgThread();
            return 0;
        }
    }
}
