/*
 * WPF window code-behind with no logic beyond loading its XAML markup.
 */
using System.Windows;  
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Timers;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;

namespace FenteTro
{
    public partial class testingplace : Window
    {
        public testingplace()
        {
            // Builds the elements declared in the markup; without this call the window opens
            // empty.
            InitializeComponent();
        }
    }
} 
