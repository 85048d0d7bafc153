/*
 * A tree view that passes vertical scroll messages on to subscribers and swallows key presses. The
 * style set in the constructor lets OnNotifyMessage see WM_VSCROLL, whose raw wParam and lParam go
 * through OnVScroll to the VScroll handlers.
 */
namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class RepositoryTreeView : System.Windows.Forms.TreeView, IScrollEventHandler
    {
        private VScrollEventHandler dr;
        public event VScrollEventHandler VScroll
        {
            // Synchronized locks on the instance, so concurrent subscribe and unsubscribe calls
            // don't lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                dr += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                dr -= value;
            }
        }

        public RepositoryTreeView()
            : base()
        {
            // Without this style OnNotifyMessage is never called, so scrolls would go unreported.
            this.SetStyle(System.Windows.Forms.ControlStyles.EnableNotifyMessage, true);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Marks every key press handled and skips the base call, so KeyPress subscribers are
            // never raised.
            e.Handled = true;
        }

        protected override void OnNotifyMessage(Message m)
        {
            if (m.Msg == ScrollConstants.WM_VSCROLL)
            {
                OnVScroll(m.WParam.ToInt32(), m.LParam.ToInt32());
            }
            base.OnNotifyMessage(m);
        }

        public void OnVScroll(int wParam, int lParam)
        {
            if (dr != null)
            {
                dr(wParam, lParam);
            }
        }
    }

    public class ScrollConstants
    {
        public const int WM_VSCROLL = 0x0115;
    }
}
