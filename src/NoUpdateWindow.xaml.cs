using System.Windows;

namespace MeltaTix
{
    /// <summary>
    /// Says that no newer version was found.
    /// </summary>
    public partial class NoUpdateWindow : Window
    {
        public NoUpdateWindow()
        {
            InitializeComponent();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
