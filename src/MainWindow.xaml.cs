using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenteTro
{
    /// <summary>
    /// Shows Manager's view of the current navigation node. A folder's button opens that folder
    /// in the display mode chosen in the combo box.
    /// </summary>
    public partial class MainWindow : Window
    {
        Manager _Manager;

        public MainWindow()
        {
            InitializeComponent();
            x_DisplayMode.ItemsSource = Enum.GetValues(typeof(MyNavigationNode.DisplayState));
            x_DisplayMode.SelectedIndex = 0;

            // Reads every config, applies the window placement and the skin, and writes the files
            // back.
            _Manager = new Manager(this);
            ShowView();

            if (_Manager._ApplicationManager._checkUpdateBool)
                _Manager._ApplicationManager.CheckUpdate_Auto();
        }

        private void ShowView()
        {
            x_View.ItemsSource = _Manager.GetView().SubFolders;
            BT_Back.IsEnabled = _Manager._navThread.HasPrevious();
            BT_Forward.IsEnabled = _Manager._navThread.HasNext();
        }

        private void Navigate(string path, MyNavigationNode.DisplayState mode)
        {
            _Manager._navThread.Add(new MyNavigationNode(path, mode));
            _Manager._currentNavNode = _Manager._navThread.Get();
            ShowView();
        }

        private void BT_Folder_Click(object sender, RoutedEventArgs e)
        {
            ImageFolder folder = (ImageFolder)((Button)sender).DataContext;
            Navigate(folder.Path, (MyNavigationNode.DisplayState)x_DisplayMode.SelectedItem);
        }

        private void BT_Back_Click(object sender, RoutedEventArgs e)
        {
            _Manager._currentNavNode = _Manager._navThread.Previous();
            ShowView();
        }

        private void BT_Forward_Click(object sender, RoutedEventArgs e)
        {
            _Manager._currentNavNode = _Manager._navThread.Next();
            ShowView();
        }

        private void BT_Home_Click(object sender, RoutedEventArgs e)
        {
            Navigate("", MyNavigationNode.DisplayState.Home);
        }

        private void BT_CheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            _Manager._ApplicationManager.CheckUpdate_Manual();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Saves the placement, the date of the last update check and every setting.
            _Manager._WindowManager.SetPropertiesMain();
            _Manager.WriteAll();
        }
    }
}
