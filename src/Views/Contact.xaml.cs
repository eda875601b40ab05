using BRANOBEX.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for Contact.xaml
    /// </summary>
    public partial class Contact : UserControl
    {
        public Contact()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the whole grid, back button included, and hosts AboutUs inside this control in
        /// its place.
        /// </summary>
        private void BtnBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AboutUs aboutUs = new AboutUs();

            //Clear the current content from the grid
            ContactGrid.Children.Clear();

            //Add the AboutUs usercontrol to the Grid
            ContactGrid.Children.Add(aboutUs);

        }
    }
}
