/*
 * A list view that passes the wParam and lParam of each vertical-scroll notification to VScroll
 * subscribers, then lets normal message handling continue.
 */
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    public class RepositoryListView : ListView, IScrollEventHandler
    {
        /// <summary>
        /// Private backing delegate: VScroll only adds and removes handlers, so the event is raised
        /// through OnVScroll.
        /// </summary>
        private event VScrollEventHandler scrollEvent;
        public event VScrollEventHandler VScroll
        {
            add { scrollEvent += value; }
            remove { scrollEvent -= value; }
        }

        public RepositoryListView()
        {
            // enable notify messages for this control
            SetStyle(ControlStyles.EnableNotifyMessage, true);
        }

        protected override void OnNotifyMessage(Message m)
        {

            // fire OnScroll event if vertical scroll message came in
            if (m.Msg == 0x115)
            {
                OnVScroll(m.WParam.ToInt32(), m.LParam.ToInt32());
            }

            // Subscribers run first, and the list still handles the message afterwards.
            base.OnNotifyMessage(m);
        }

        public void OnVScroll(int wParam, int lParam)
        {
            // With no handlers attached, nothing is raised.
            if (scrollEvent != null)
            {
                scrollEvent(wParam, lParam);
            }
        }

    }
}
