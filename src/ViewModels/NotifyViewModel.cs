/*
 * Exposes one command, built at construction from the given NotifyIcon, for views to bind.
 */
using BRANOBEX.Utilities;
using System.Windows.Forms;
using System.Windows.Input;

namespace BRANOBEX.ViewModels
{
    public class NotifyViewModel : ViewModelBase
    {
        public ICommand NotifyCommand { get; }

        public NotifyViewModel(NotifyIcon notifyIcon)
        {
            NotifyCommand = new NotifyCommand(notifyIcon);
        }
    }
}
