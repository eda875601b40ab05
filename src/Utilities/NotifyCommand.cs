/*
 * An ICommand base whose CanExecute always returns true unless overridden, plus a command that
 * shows a tray balloon tip. The tip is shown through the NotifyIcon passed in at construction.
 */
using System;
using System.Windows.Input;
using System.Windows.Forms;

namespace BRANOBEX.Utilities
{
    public abstract class NotifyBaseCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);

        /// <summary>
        /// Subclasses call this to make bound controls re-query CanExecute.
        /// </summary>
        protected void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, new EventArgs());
        }
    }

    public class NotifyCommand : NotifyBaseCommand
    {
        private readonly NotifyIcon _notifyIcon;

        public NotifyCommand(NotifyIcon notifyIcon)
        {
            _notifyIcon = notifyIcon;
        }

        public override void Execute(object parameter)
        {
            // 3000 is the balloon timeout in milliseconds. The command parameter is ignored, so
            // every call shows the same text.
            _notifyIcon.ShowBalloonTip(3000, "SOLMEREN VPN", "Connected!", ToolTipIcon.Info);
        }
    }
}
