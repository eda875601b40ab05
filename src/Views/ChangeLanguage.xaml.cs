/*
 * Shows the app's current language as a checked radio button and changes it when another is
 * picked, using the shared Common state. The constructor loads the XAML and then checks the button
 * that matches Common.Language. Each Checked handler writes its language constant to
 * Common.Language and then passes that value to Common.Set_LanguageDictionary.
 */
using System.Windows;
using System.Windows.Controls;
using BRANOBEX.Utilities;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for ChangeLanguage.xaml
    /// </summary>
    public partial class ChangeLanguage : UserControl
    {
        public ChangeLanguage()
        {
            InitializeComponent();

            // Must come after InitializeComponent, because the radio buttons exist only once the
            // XAML has loaded.
            SetValue_LanguageCheckBox();
        }

        #region Function
        
        /// <summary>
        /// Tests Common.Language against each of the four constants in turn; if it matches none of
        /// them, no button is checked.
        /// </summary>
        private void SetValue_LanguageCheckBox()
        {
            //English
            if (Common.Language == Common.Language_English)
            {
                RadUKLan.IsChecked = true;
            }

            //Myanmar
            if (Common.Language == Common.Language_Myanmar)
            {
                RadMMLan.IsChecked = true;
            }

            //Chinese
            if (Common.Language == Common.Language_Chinese)
            {
                RadCNLan.IsChecked = true;
            }

            //Thai
            if (Common.Language == Common.Language_Thai)
            {
                RadThLan.IsChecked = true;
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Stores the language first and then hands that same stored value to
        /// Set_LanguageDictionary; the other three handlers repeat these two steps with their own
        /// constants.
        /// </summary>
        private void RadUKLan_Checked(object sender, RoutedEventArgs e)
        {
            Common.Language = Common.Language_English;
            Common.Set_LanguageDictionary(Common.Language);
        }

        private void RadMMLan_Checked(object sender, RoutedEventArgs e)
        {
            Common.Language = Common.Language_Myanmar;
            Common.Set_LanguageDictionary(Common.Language);
        }
        private void RadThLan_Checked(object sender, RoutedEventArgs e)
        {
            Common.Language = Common.Language_Thai;
            Common.Set_LanguageDictionary(Common.Language);
        }

        private void RadCNLan_Checked(object sender, RoutedEventArgs e)
        {
            Common.Language = Common.Language_Chinese;
            Common.Set_LanguageDictionary(Common.Language);
        }
        #endregion
    }
}
