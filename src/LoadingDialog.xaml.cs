namespace WmpCreator
{
    using System.Windows;

    /// <summary>
    /// Shown while a package is extracted or written
    /// </summary>
    public partial class LoadingDialog : Window
    {
        public LoadingDialog()
        {
            InitializeComponent();
        }
    }
}
