/*
 * Offers icons that each start a fixed site address and then close the window. ShareFriend shows
 * this window modally, so closing it returns control there. The window can also be dragged with
 * the left button or closed by its close image.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for SocialMedia.xaml
    /// </summary>
    public partial class SocialMedia : Window
    {
        public SocialMedia()
        {
            InitializeComponent();
        }

        private void ImgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void SocialMediaWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so this check stops presses from
            // other buttons from reaching it.
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();

        }

        private void Imgfacebook_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Process.Start receives the address as the thing to start, so the result depends on
            // how the system resolves it. The Close after it runs only if Start returns without
            // throwing.
            Process.Start("https://www.facebook.com/");
            Close();
        }

        private void Imginstagram_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://www.instagram.com/");
            Close();
        }

        private void Imgtwitter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://twitter.com/");
            Close();
        }

        private void Imgtelegram_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://telegram.org/");
            Close();
        }

        private void Imglinkedin_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://www.linkedin.com/");
            Close();
        }

        private void Imgviber_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://www.viber.com/");
            Close();
        }

        private void Imgwechat_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://www.wechat.com/");
            Close();
        }

        private void Imgwhatsapp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Follows the same start-then-close pattern as the other icon handlers.
            Process.Start("https://www.whatsapp.com/");
            Close();
        }
    }
}
