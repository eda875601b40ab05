/*
 * Hosts the privacy view. Its back handler replaces this control's own grid content with a new
 * AboutUs view instead of opening a window.
 */
using BRANOBEX.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for PrivacyPolicy.xaml
    /// </summary>
    public partial class PrivacyPolicy : UserControl
    {
       
     
        public PrivacyPolicy()
        {
           
            InitializeComponent();
        }
        private void BtnBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
          
            AboutUs aboutUs = new AboutUs();
            // Clearing first leaves the new AboutUs as the grid's only child.
            PrivacyGrid.Children.Clear();
            PrivacyGrid.Children.Add(aboutUs);
        }
    }
}
