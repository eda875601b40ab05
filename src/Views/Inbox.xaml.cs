/*
 * Builds the inbox's announcement list in code at run time. The constructor fetches announcements
 * from Common.Request_GetAnnouncement_API and passes them to Bind_Announcements. That method turns
 * each announcement into a vertical StackPanel holding a title and a body TextBlock, then appends
 * the panel to InboxStackPanel. A thin grey line separates consecutive entries. The three color
 * fields are shared by every entry, and each element gets its own new brush built from them.
 */
using BRANOBEX.Utilities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for Inbox.xaml
    /// </summary>
    public partial class Inbox : UserControl
    {
        Color title_color = Color.FromRgb(94, 53, 54);
        Color body_color = Color.FromRgb(125, 125, 125);
        Color line_color = Color.FromRgb(244, 244, 244);
        public Inbox()
        {
            InitializeComponent();
            // Bind_Announcements needs a non-null list; an empty list adds nothing to the view.
            var announcementlist = Common.Request_GetAnnouncement_API();

            Bind_Announcements(announcementlist);
        }

        #region Function
        private void Bind_Announcements(List<Models.AnnouncementObj> announcementlist)
        {
            // Counts the entries already handled, so the last one can be told apart.
            int ann_count = 0;

            foreach (var announcement in announcementlist)
            {
                //Create StackPanel
                StackPanel stackPanel = new StackPanel()
                {
                    Orientation = Orientation.Vertical
                };

                //Create Title
                TextBlock title = new TextBlock()
                {
                    Text = announcement.title,
                    Margin = new Thickness(0, 10, 0, 0),
                    Foreground = new SolidColorBrush(title_color),
                    FontSize = 14
                };

                //Create Body
                TextBlock body = new TextBlock()
                {
                    Text = announcement.body,
                    Margin = new Thickness(0, 5, 0, 0),
                    Foreground = new SolidColorBrush(body_color),
                    FontSize = 12
                };

                //Add Title and Body
                stackPanel.Children.Add(title);
                stackPanel.Children.Add(body);

                ann_count++;
                // With three announcements, ann_count reaches 1, 2 and 3, so lines follow only the
                // first two entries (3 < 3 is false) and nothing trails the final one.
                if (ann_count < announcementlist.Count)
                {
                    Rectangle line_rectangle = new Rectangle()
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        Fill = new SolidColorBrush(line_color),
                        Height = 2,
                        Margin = new Thickness(0, 10, 0, 0)
                    };
                    stackPanel.Children.Add(line_rectangle);
                }

                // Entries are appended in list order, so the screen shows them in the order the
                // request returned them.
                InboxStackPanel.Children.Add(stackPanel);
            }
        }
        #endregion
    }
}
