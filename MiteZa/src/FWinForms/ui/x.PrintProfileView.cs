/*
 * Explicitly implements the print profile host interface by forwarding show, close and the
 * handle-created and disposed checks to the view's inherited members.
 */
using MiteZa.fcnf.model;
using MiteZa.fui.Configuration.Dialogs.PrintProfile;
using FWinForms.Properties;
using FWinForms.ui.CanvasArea.Features.WindowLevel;
using System.Windows.Forms;

namespace FWinForms.ui {
    public partial class PrintProfileView : ViewBase, IPrintProfileView, IPrintProfileSettings, IPrintProfileHost {
        void IPrintProfileHost.Show() => Show();
        void IPrintProfileHost.Close() => Close();
		/// <summary>
		/// The interface declares these checks as methods, so each one reads the inherited
		/// property.
		/// </summary>
		bool IPrintProfileHost.IsHandleCreated() => IsHandleCreated;
		bool IPrintProfileHost.IsDisposed() => IsDisposed;
    }
}
