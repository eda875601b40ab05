/*
 * Empty view model that HomeViewModel creates anew whenever its Inbox command runs.
 */
using BRANOBEX.Utilities;

namespace BRANOBEX.ViewModels
{
    public class InboxViewModel : ViewModelBase
    {

        public InboxViewModel()
        {                

        }

    }
}
