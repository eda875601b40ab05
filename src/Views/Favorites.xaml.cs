using System.Windows;
using System.Windows.Controls;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for Favorites.xaml
    /// </summary>
    public partial class Favorites : UserControl
    {
        /// <summary>
        /// Placeholder view with no behavior beyond loading its XAML.
        /// </summary>
        public Favorites()
        {
            InitializeComponent();
        }
    }
}
