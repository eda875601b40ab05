/*
 * Small window that submits a refer code through Common and shows the resulting message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRANOBEX.Utilities;
using System.Net.Http;
using System.Net.Http.Headers;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for AddReferCode.xaml
    /// </summary>
    public partial class AddReferCode : Window
    {
        public AddReferCode()
        {
            InitializeComponent();
        }

        private void AddReferCodeWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ImgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // Closes rather than hides, so this instance cannot be shown again.
            this.Close();
        }

        private void BtnAddReferCode_Click(object sender, RoutedEventArgs e)
        {
            // The check is on the untrimmed text, so a whitespace-only entry passes and is sent as
            // an empty string after Trim.
            if (!string.IsNullOrEmpty(txtReferCode.Text))
            {
                Common.Request_AddReferCode_API(txtReferCode.Text.Trim());
                // The label shows whatever Common.Message holds once the request call returns.
                lblMessage.Text = Common.Message;
                lblMessage.Visibility = Visibility.Visible;
            }
            else
            {
                lblMessage.Text = "Please, check refercode.";
                lblMessage.Visibility = Visibility.Visible;
            }
        }
    }
}
