/*
 * Code-behind for the About window; it only loads its XAML layout.
 */
namespace WmpCreator
{
    using System.Windows;

    /// <summary>
    /// About window
    /// </summary>
    public partial class AProposWindow : Window
    {
        public AProposWindow()
        {
            InitializeComponent();
        }
    }
}
