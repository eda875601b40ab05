/*
 * Builds a server list in which each row holds a flag, a name, a hidden progress bar, a five-bar
 * signal meter and a radio button in the group "SwitchRegion". The constructor fetches the servers
 * over HTTP on the UI thread, deserializes the JSON response and hands the server list to
 * Bind_SwitchRegions. Checking a row's radio button runs the connection through Common on a worker
 * task. Meanwhile a tiny minimized modal window holds the handler. The task's continuation closes
 * that window on the UI thread, and the row's cursor and progress bar are then reset. Common holds
 * the shared state: connection status, the connected region name, VIP status and messages.
 */
using BRANOBEX.Models;
using BRANOBEX.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using System.Net;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Timers;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for SwitchRegion.xaml
    /// </summary>
    /// 
    public partial class SwitchRegion : UserControl
    {
        /// <summary>
        /// Red fills active signal bars and the progress bars, light grey fills unused signal bars.
        /// </summary>
        private Color solmeren_redcolor = Color.FromRgb(198, 41, 34);
        private Color solmeren_whitecolor = Color.FromRgb(255, 255, 255);
        private Color solmeren_blackcolor = Color.FromRgb(0, 0, 0);
        private Color solmeren_lowsignalcolor = Color.FromRgb(234, 234, 234);

        BackgroundWorker _backgroundWorker = new BackgroundWorker();
        public SwitchRegion()
        {
            InitializeComponent();
            // The request runs synchronously during construction, so the control is not ready
            // until it completes or times out.
            Call_OpenVpn_AllServers_API();
        }

        private void Call_OpenVpn_AllServers_API()
        {
            string apiEndPointURL = Common.API_SERVER + Common.API_BASE + Common.allservers;
            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(apiEndPointURL);
                if (httpRequest != null)
                {
                    httpRequest.Method = "GET";
                    // 12000 ms is 12 seconds; a timeout raises an exception that the catch below
                    // shows in lblMessage.
                    httpRequest.Timeout = 12000;
                    httpRequest.ContentType = "application/json";
                    httpRequest.Headers.Add("openApiAccessKey", Common.OpenApiAccessKey);
                    httpRequest.Headers.Add("Content-Language", Common.Language);

                    using (var httpResponse = httpRequest.GetResponse().GetResponseStream())
                    {
                        using (StreamReader readResponse = new StreamReader(httpResponse))
                        {
                            string responseText = readResponse.ReadToEnd();
                            ResponseServerObj allsvrList = JsonConvert.DeserializeObject<ResponseServerObj>(responseText);
                            // A response with success false or no data leaves the list empty and
                            // shows no message.
                            if (allsvrList.success && allsvrList.data != null)
                            {
                                Bind_SwitchRegions(allsvrList.data);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in the request, the read or the deserialization land here;
                // Bind_SwitchRegions handles its own exceptions.
                this.lblMessage.Content = ex.Message;
                this.lblMessage.Visibility = Visibility.Visible;
            }
        }

        private void Bind_SwitchRegions(List<ServerDetailObj> allsvrDetailObj)
        {
            try
            {
                // One variable is captured by every row's handler, so it holds the slug written by
                // whichever task ran last.
                string selected_slug = "";
                StackPanel mainStackPanel = new StackPanel();
                StackPanel signalStackPanel = new StackPanel();

                foreach (ServerDetailObj serverDetailObj in allsvrDetailObj)
                {
                    #region "Left Portion"

                    StackPanel rightStackPanel = new StackPanel();

                    // A scale of 2 around the top-left corner draws the 30×30 radio button at
                    // 60×60. RenderTransform does not affect layout, so the button keeps its 30×30
                    // slot and grows right and down.
                    ScaleTransform scaleTransform = new ScaleTransform();
                    scaleTransform.ScaleX = 2.0;
                    scaleTransform.ScaleY = 2.0;
                    scaleTransform.CenterX = 0;
                    scaleTransform.CenterY = 0;

                    ProgressBar progBar1 = new ProgressBar();
                    progBar1.Orientation = Orientation.Horizontal;
                    progBar1.Foreground = new SolidColorBrush(solmeren_redcolor);
                    progBar1.Width = 250;
                    progBar1.Height = 20;
                    progBar1.Margin = new Thickness(0, 10, 0, 0);
                    progBar1.Visibility = Visibility.Hidden;

                    var rb = new RadioButton { Content = " " };
                    rb.Height = 30;
                    rb.Width = 30;
                    rb.Margin = new Thickness(0, 15, 50, 0);
                    rb.GroupName = "SwitchRegion";
                    rb.RenderTransform = scaleTransform;
                    rb.Cursor = System.Windows.Input.Cursors.Hand;

                    // The already connected row is checked before the Checked handler is attached,
                    // so building the list does not start a reconnect.
                    if (Common.connected_region == serverDetailObj.name)
                    {
                        rb.IsChecked = true;
                    }

                    rb.Checked += (sender, args) =>
                    {
                        rb.Cursor = System.Windows.Input.Cursors.Wait;

                        Duration duration = new Duration(TimeSpan.FromSeconds(15));
                        // Value animates to 200 over 15 seconds. With the ProgressBar default
                        // Maximum of 100, the bar is full after about 7.5 seconds.
                        DoubleAnimation doubleAnimation = new DoubleAnimation(200, duration);
                        progBar1.BeginAnimation(ProgressBar.ValueProperty, doubleAnimation);
                        progBar1.Visibility = Visibility.Visible;


                        // ShowDialog on this borderless, minimized 1×1 window runs a nested
                        // message loop. The handler therefore waits for the task while the UI
                        // keeps processing messages.
                        Window waitingwindow = new Window()
                        {
                            WindowStyle = WindowStyle.None,
                            ResizeMode = ResizeMode.NoResize,
                            WindowState = WindowState.Minimized
                        };

                        waitingwindow.Width = 1;
                        waitingwindow.Height = 1;

                        // The task runs on the thread pool, so it reaches the radio button only
                        // through its Dispatcher.
                        Task.Run(() =>
                        {
                            selected_slug = serverDetailObj.slug.ToString();
                            // VIP users connect without a limit. Others connect only if
                            // Can_Connect_BRANOBEXServer allows it; otherwise an error is shown
                            // and the radio button is unchecked again.
                            if (Common.IsVIP)
                            {
                                Common.Connect_ServerBySlug(selected_slug);
                                if (Common.IsVPNConnected)
                                {
                                    Common.connected_region = serverDetailObj.name;
                                }
                            }
                            else
                            {
                                if (Common.Can_Connect_BRANOBEXServer())
                                {
                                    Common.Connect_ServerBySlug(selected_slug);
                                    if (Common.IsVPNConnected)
                                    {
                                        Common.connected_region = serverDetailObj.name;
                                    }
                                }
                                else
                                {
                                    Common.IsVPNDisconnected = true;
                                    Common.ErrorNotification(Common.Message);
                                    // Unchecking leaves the group with no selected row; the
                                    // Unchecked handler does nothing.
                                    rb.Dispatcher.Invoke(() => rb.IsChecked = false);
                                }
                            }
                            // The sleep keeps the waiting window open one second past the
                            // connection attempt.
                            Thread.Sleep(1000);
                        }).ContinueWith(task => waitingwindow.Close(), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                        // ShowDialog returns only after the continuation closes the window; the
                        // two resets below then run on the UI thread.
                        waitingwindow.ShowDialog();
                        rb.Cursor = System.Windows.Input.Cursors.Hand;
                        progBar1.Visibility = Visibility.Hidden;
                    };

                    rb.Unchecked += (sender, args) =>
                    {
                    };

                    mainStackPanel.Orientation = Orientation.Vertical;
                    rightStackPanel.Orientation = Orientation.Horizontal;

                    string country = serverDetailObj.country;

                    Image imgFlag = new Image();
                    // A flag that is not an absolute URI leaves this row without a flag.
                    if (Uri.TryCreate(serverDetailObj.flag, UriKind.Absolute, out Uri flagUri))
                        imgFlag.Source = new BitmapImage(flagUri);
                    imgFlag.Margin = new Thickness(25, 15, 20, 0);
                    imgFlag.Width = 60;
                    imgFlag.Height = 60;

                    TextBlock tbCountryName = new TextBlock();
                    tbCountryName.Text = serverDetailObj.name.ToString();
                    tbCountryName.Height = 30;
                    tbCountryName.Width = 150;
                    tbCountryName.Margin = new Thickness(0, 15, 0, 0);
                    tbCountryName.FontWeight = FontWeights.Medium;
                    tbCountryName.FontSize = 16;

                    #endregion

                    #region "Middle Portion"

                    StackPanel middleStackPanel = new StackPanel();
                    middleStackPanel.Orientation = Orientation.Horizontal;
                    middleStackPanel.HorizontalAlignment = HorizontalAlignment.Center;
                    middleStackPanel.VerticalAlignment = VerticalAlignment.Center;
                    middleStackPanel.Margin = new Thickness(20, 13, 20, 0);

                    // Bar heights grow by 3 and are bottom-aligned: 3, 6, 9, 12, 15, forming a
                    // staircase. The first signalCount bars are red. For signalCount 3, the bars
                    // of height 3, 6 and 9 are red and two are grey; a count of 5 or more makes
                    // all five red, and 0 or less makes all grey.
                    int rectHeight = 3;
                    for (int i = 0; i < 5; i++)
                    {
                        Rectangle myRect = new Rectangle();
                        myRect.HorizontalAlignment = HorizontalAlignment.Stretch;
                        myRect.VerticalAlignment = VerticalAlignment.Bottom;

                        if (i < serverDetailObj.signalCount)
                        myRect.Fill = new SolidColorBrush(solmeren_redcolor);
                        else
                            myRect.Fill = new SolidColorBrush(solmeren_lowsignalcolor);

                        myRect.Height = rectHeight;
                        myRect.Width = 5;
                        myRect.Margin = new Thickness(3, 0, 0, 0);

                        middleStackPanel.Children.Add(myRect);
                        rectHeight = rectHeight + 3;
                    }

                    #endregion

                    #region "Right Portion"

                    Border border = new Border();
                    border.Background = new SolidColorBrush(solmeren_blackcolor);
                    border.CornerRadius = new CornerRadius(15, 15, 15, 15);
                    border.BorderThickness = new Thickness(0.1);
                    border.Margin = new Thickness(15, 0, 15, 0);
                    border.BorderBrush = new SolidColorBrush(solmeren_blackcolor);

                    // The row reads left to right: flag, name, progress bar, signal meter, radio
                    // button. The hidden progress bar still takes its 250-pixel width.
                    rightStackPanel.Children.Add(imgFlag);
                    rightStackPanel.Children.Add(tbCountryName);
                    rightStackPanel.Children.Add(progBar1);
                    rightStackPanel.Children.Add(middleStackPanel);
                    rightStackPanel.Children.Add(rb);
                    mainStackPanel.Children.Add(rightStackPanel);

                    #endregion
                }
                // Rows are built into a detached panel and attached in one step. If an exception
                // occurs earlier, nothing is added and the message is shown.
                this.LeftRegionStackPanel.Children.Add(mainStackPanel);
            }
            catch (Exception ex)
            {
                // The error is stored in Common.Message, written to the log file and shown in
                // lblMessage.
                Common.Message = ex.Message;
                Common.Write_LogFile(Common.Message);
                this.lblMessage.Content = Common.Message;
                this.lblMessage.Visibility = Visibility.Visible;
            }
        }
    }
}
