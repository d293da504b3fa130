namespace WmpCreator
{
    using System.Windows;

    /// <summary>
    /// Asks for the serial key, which the text box writes to MainViewModel.EnteredSerialKey
    /// </summary>
    public partial class SerialFormDialog : Window
    {
        public SerialFormDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel needs no handler: IsCancel ends the dialog with DialogResult false.
            this.DialogResult = true;
        }
    }
}
