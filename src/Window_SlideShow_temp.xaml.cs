/*
 * Code-behind for a WPF window that adds no logic of its own; all of its content comes from the
 * paired XAML markup.
 */
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Timers;
  


namespace FenteTro
{
    public partial class Window_SlideShow_temp : Window
    {
        public Window_SlideShow_temp()
        {
            this.InitializeComponent(); 
        }  
    }
}
