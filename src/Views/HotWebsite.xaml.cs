/*
 * Handles clicks on a search icon and several site images by passing a fixed web address, or a
 * Google search address built from the search box, to Process.Start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for HotWebsite.xaml
    /// </summary>
    public partial class HotWebsite : UserControl
    {
        public HotWebsite()
        {
            InitializeComponent();
        }
        private void SearchImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The search text is percent-encoded so spaces and symbols stay inside the q
            // parameter; "a b&c" becomes "a%20b%26c". An empty box still opens a search with an
            // empty query.
            System.Diagnostics.Process.Start("https://www.google.com/search?q=" + Uri.EscapeDataString(this.txtSearch.Text));
        }
        private void Imgnetflix_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.netflix.com/mm/");
        }
        private void Imggoogle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.google.com/");
        }
        private void Imgbinance_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.binance.com/");
        }
        private void Imgyoutube_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.youtube.com/");
        }
        private void Imgfacebook_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.facebook.com/");
        }
    }
}
