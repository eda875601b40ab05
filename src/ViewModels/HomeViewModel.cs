/*
 * Hosts one swappable child view model and sixteen commands that switch it. Each command runs a
 * private handler that ignores its parameter and assigns a newly built view model to
 * CurrentChildView. That setter stores the value and calls OnPropertyChanged with the property
 * name. The constructor wires every command to its handler and then sets the first child to a
 * ConnectServerViewModel. Each navigation creates a new instance, so any state held by the
 * previous child is not carried over.
 */
using BRANOBEX.Utilities;
using System.Windows.Input;

namespace BRANOBEX.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {

        #region Backing Fields
        /// <summary>
        /// Stays null until the last step of the constructor, so it is never null once construction
        /// completes.
        /// </summary>
        private ViewModelBase _currentChildView;
        private string _caption;
        #endregion

        #region Properties
        public ViewModelBase CurrentChildView
        {
            get { return _currentChildView; }
            // Every navigation handler goes through this setter, so each switch calls
            // OnPropertyChanged. The setter does not compare the new value with the old one.
            set { _currentChildView = value; OnPropertyChanged("CurrentChildView"); }
        }

        /// <summary>
        /// Nothing shown assigns Caption. Its setter only stores the value and does not call
        /// OnPropertyChanged, unlike CurrentChildView.
        /// </summary>
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }


        #region Commands
        /// <summary>
        /// These are settable so bindings can read them, but the constructor assigns every one of
        /// them.
        /// </summary>
        public ICommand ShowAboutUsViewCommand { get; set; }
        public ICommand ShowAddReferCodeViewCommand { get; set; }
        public ICommand ShowChangeLanguageViewCommand { get; set; }
        public ICommand ShowCheckUpdateViewCommand { get; set; }
        public ICommand ShowChoosePaymentViewCommand { get; set; }
        public ICommand ShowContactViewCommand { get; set; }
        public ICommand ShowInboxViewCommand { get; set; }
        public ICommand ShowPurchasePackageViewCommand { get; set; }
        public ICommand ShowReferFriendsAndEarnViewCommand { get; set; }
        public ICommand ShowSwitchRegionViewCommand { get; set; }
        public ICommand ShowHomeViewCommand { get; set; }
        public ICommand ShowConnectServerViewCommand { get; set; }
        public ICommand ShowUserProfileViewCommand { get; set; }
        public ICommand ShowFavoritesViewCommand { get; set; }
        public ICommand ShowPrivacyPolicyViewCommand { get; set; }
        public ICommand ShowHotWebsiteViewCommand{ get; set; }
        #endregion
        #endregion

        /// <summary>
        /// Creates a whole new HomeViewModel as the child rather than reusing this instance. The
        /// nested instance builds its own sixteen commands and starts on its own
        /// ConnectServerViewModel. After one run, this instance's CurrentChildView is that nested
        /// HomeViewModel, and the nested one's child is a ConnectServerViewModel. Each further run
        /// on the nested instance adds one more level.
        /// </summary>
        private void ExecuteShowHomeViewCommand(object obj)
        {
            CurrentChildView = new HomeViewModel();
        }

        /// <summary>
        /// All of the handlers follow the same pattern. The object argument is unused, and a fresh
        /// view model replaces the current child through the CurrentChildView setter.
        /// </summary>
        private void ExecuteShowAboutUsViewCommand(object obj)
        {
            CurrentChildView = new AboutUsViewModel();
        }

        private void ExecuteConnectServerViewCommand(object obj)
        {
            CurrentChildView = new ConnectServerViewModel();
        }

        private void ExecuteAddReferCodeViewCommand(object obj)
        {
            CurrentChildView = new AddReferCodeViewModel();
        }

        private void ExecuteChangeLanguageViewCommand(object obj)
        {
            CurrentChildView = new ChangeLanguageViewModel();
        }

        private void ExecuteCheckUpdateViewCommand(object obj)
        {
            CurrentChildView = new CheckUpdateViewModel();
        }

        private void ExecuteChoosePaymentViewCommand(object obj)
        {
            CurrentChildView = new ChoosePaymentViewModel();
        }

        private void ExecuteContactViewCommand(object obj)
        {
            CurrentChildView = new ContactViewModel();
        }

        private void ExecuteInboxViewCommand(object obj)
        {
            CurrentChildView = new InboxViewModel();
        }

        private void ExecutePurchasePackageViewCommand(object obj)
        {
            CurrentChildView = new PurchasePackageViewModel();
        }

        private void ExecuteReferFriendsAndEarnViewCommand(object obj)
        {
            CurrentChildView = new ReferFriendsAndEarnViewModel();
        }

        private void ExecuteSwitchRegionViewCommand(object obj)
        {
            CurrentChildView = new SwitchRegionViewModel();
        }

        private void ExecuteUserProfileViewCommand(object obj)
        {
            CurrentChildView = new UserProfileViewModel();
        }

        private void ExecuteFavoritesViewCommand(object obj)
        {
            CurrentChildView = new FavoritesViewModel();
        }

        private void ExecutePrivacyPolicyViewCommand(object obj)
        {
            CurrentChildView = new PrivacyPolicyViewModel();
        }

        private void ExecuteHotWebsiteViewCommand(object obj)
        {
            CurrentChildView = new HotWebsiteViewModel();
        }

        /// <summary>
        /// The commands are assigned first and the start-up child last. This means the one
        /// OnPropertyChanged call raised during construction happens only after every command
        /// property has been set.
        /// </summary>
        public HomeViewModel()
        {
            ShowHomeViewCommand = new ViewModelCommand(ExecuteShowHomeViewCommand);
            ShowSwitchRegionViewCommand = new ViewModelCommand(ExecuteSwitchRegionViewCommand);
            ShowReferFriendsAndEarnViewCommand = new ViewModelCommand(ExecuteReferFriendsAndEarnViewCommand);
            ShowPurchasePackageViewCommand = new ViewModelCommand(ExecutePurchasePackageViewCommand);
            ShowInboxViewCommand = new ViewModelCommand(ExecuteInboxViewCommand);
            ShowContactViewCommand = new ViewModelCommand(ExecuteContactViewCommand);
            ShowChangeLanguageViewCommand = new ViewModelCommand(ExecuteChangeLanguageViewCommand);
            ShowAboutUsViewCommand = new ViewModelCommand(ExecuteShowAboutUsViewCommand);
            ShowConnectServerViewCommand = new ViewModelCommand(ExecuteConnectServerViewCommand);
            ShowUserProfileViewCommand = new ViewModelCommand(ExecuteUserProfileViewCommand);
            ShowFavoritesViewCommand = new ViewModelCommand(ExecuteFavoritesViewCommand);
            ShowPrivacyPolicyViewCommand = new ViewModelCommand(ExecutePrivacyPolicyViewCommand);
            ShowCheckUpdateViewCommand = new ViewModelCommand(ExecuteCheckUpdateViewCommand);
            ShowHotWebsiteViewCommand = new ViewModelCommand(ExecuteHotWebsiteViewCommand);
            ShowChoosePaymentViewCommand = new ViewModelCommand(ExecuteChoosePaymentViewCommand);
            ShowAddReferCodeViewCommand = new ViewModelCommand(ExecuteAddReferCodeViewCommand);

            //StartUp Page
            CurrentChildView = new ConnectServerViewModel();
        }
    }
}
