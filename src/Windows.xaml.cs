/*
 * Defines three dialog windows that the user can move by pressing the left mouse button anywhere
 * on them: an update-checking notice, a welcome window that its button closes, and a new-update
 * window. The new-update window needs SetInfo before its download button is used, because that
 * click opens the stored URL through the shell and then closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Drawing.Imaging;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Diagnostics;



namespace FenteTro
{
    public partial class Window_NewUpdateChecking : Window
    {
        public Window_NewUpdateChecking()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is held down, so it is called from this
            // mouse-down handler.
            this.DragMove();
        }
    }



    public partial class Window_Welcome : Window
    {
        public Window_Welcome()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }



    public partial class Window_NewUpdate : Window
    {
        string _URL;

        public Window_NewUpdate()
        {
            InitializeComponent();
        }


        public void SetInfo(int level, string currentVersion, string latestVersion, string textBody, string URL)
        {
            // The level picks which of four indicators becomes fully opaque, and any value outside
            // 1 to 4, such as 0 or 7, falls back to the first.
            switch (level)
            {
                case 1:
                    x_RL1.Opacity = 1;
                    break;
                case 2:
                    x_RL2.Opacity = 1;
                    break;
                case 3:
                    x_RL3.Opacity = 1;
                    break;
                case 4:
                    x_RL4.Opacity = 1;
                    break;
                default:
                    x_RL1.Opacity = 1;
                    break;

            }
            x_VersionCurrent.Text = currentVersion;
            x_VersionLatest.Text = latestVersion;
            SV_Text.Content = textBody;

            // The URL is kept for BT_Download_Click and stays null until SetInfo runs.
            _URL = URL;
        }



        private void BT_Download_Click(object sender, RoutedEventArgs e)
        {
            Process p = new Process();
            p.EnableRaisingEvents = false;
            // With UseShellExecute, which is false by default on .NET, the shell opens the URL in
            // the default browser.
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.FileName = _URL;
            p.Start();

            Close();
        }

        private void BT_Cencel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
