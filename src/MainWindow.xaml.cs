/*
 * Code-behind for the main WPF window that passes UI events to the MainViewModel held in
 * DataContext. It copies the selections of two list views, main channels and ClicDec channels,
 * into the view model's selection collections. It starts drags from those selections and turns
 * drops into either .mp3 imports or repeated order-up or order-down commands. A shared mouse-down
 * point and a flag recording which list last changed selection link the mouse handlers and the
 * Delete key to the right list. Text boxes copy their text into Song fields when they lose focus,
 * and closing asks for confirmation before the view model's Cleanup runs.
 */
namespace WmpCreator
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.IO;
    using System.ComponentModel;

    using WmpCreator.ViewModel;

    /// <summary>
    /// Main window
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // The Closing handler named in the XAML is attached inside InitializeComponent, so it
            // runs before this one on every close attempt, and a close cancelled there is not
            // cleaned up.
            this.Closing += (s, e) => { if (!e.Cancel) ViewModel.ViewModelLocator.Cleanup(); };
        }

        /// <summary>
        /// Shows a modal Yes/No box, so the close waits for the answer. Yes runs the main view
        /// model's Cleanup and lets the close go on. No sets Cancel, which also stops the
        /// constructor's Closing lambda from cleaning up.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (MessageBox.Show("Etes-vous sûr de vouloir quitter ? Assurez-vous de sauvegarder votre travail.", "Quitter ?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                ((MainViewModel)this.DataContext).Cleanup();
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Only the first dropped file is checked, and the rest are ignored. string.Equals is
        /// ordinal and case-sensitive, so a file named "song.MT16" is not opened.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (Path.GetExtension(files[0]).Equals(".mt16"))
                {
                    ((MainViewModel)this.DataContext).DoOpenSong(files[0]);
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).InitSerialKey();
        }

        /// <summary>
        /// Set to false by the main list's selection change and true by the ClicDec list's.
        /// Window_KeyDown reads it to pick which delete command runs. It starts false, so Delete
        /// targets the main list until a ClicDec selection happens.
        /// </summary>
        bool clicDecListViewFocused = false;

        /// <summary>
        /// Applies only the change: removed items first, then added ones. SelectedChannels follows
        /// the ListView's multi-selection without being rebuilt. The typed foreach casts each item,
        /// so an item that is not a ChannelViewModel throws InvalidCastException.
        /// </summary>
        private void MainListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            clicDecListViewFocused = false;

            foreach (ChannelViewModel removedItem in e.RemovedItems)
            {
                ((MainViewModel)this.DataContext).SelectedChannels.Remove(removedItem);
            }

            foreach (ChannelViewModel addedItem in e.AddedItems)
            {
                ((MainViewModel)this.DataContext).SelectedChannels.Add(addedItem);
            }
        }

        /// <summary>
        /// Same mirroring as the main list, into SelectedClicDecChannels. It marks the ClicDec list
        /// as the Delete target.
        /// </summary>
        private void ClicDecListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            clicDecListViewFocused = true;

            foreach (ChannelViewModel removedItem in e.RemovedItems)
            {
                ((MainViewModel)this.DataContext).SelectedClicDecChannels.Remove(removedItem);
            }

            foreach (ChannelViewModel addedItem in e.AddedItems)
            {
                ((MainViewModel)this.DataContext).SelectedClicDecChannels.Add(addedItem);
            }
        }

        /// <summary>
        /// Handles two kinds of drop: files from outside, and channels dragged inside this list
        /// under the custom format.
        /// </summary>
        private void MainListView_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // Every file must end in exactly ".mp3" (case-sensitive), or the whole drop is
                // ignored. An empty array passes All.
                if (files.All(f => Path.GetExtension(f).Equals(".mp3")))
                {
                    ((MainViewModel)this.DataContext).AddChannelsFromFileNames(files);
                }
            }
            else if (e.Data.GetDataPresent("mainListViewChannels"))
            {
                // Get the ListViewItem under the drop point
                ListViewItem listViewItem = FindParent<ListViewItem>(e.OriginalSource as DependencyObject);

                // A drop on empty list space finds no item, and nothing is reordered.
                if (listViewItem != null)
                {
                    var destinationChannel = listViewItem.Content as ChannelViewModel;
                    var sourceChannels = e.Data.GetData("mainListViewChannels") as List<ChannelViewModel>;
                    var destinationOrder = destinationChannel.Order;
                    var firstSourceOrder = sourceChannels.Min(c => c.Order);

                    // The distance is measured from the lowest Order among the dragged channels.
                    // For example, dragged orders 5 and 6 dropped on the item with Order 2 give
                    // diffOrder = -3.
                    var diffOrder = destinationOrder - firstSourceOrder;

                    for (int i = 0; i < Math.Abs(diffOrder); i++)
                    {
                        // A negative difference runs the down command and a positive one the up
                        // command, once per step. The -3 example runs SetOrderDownButtonCommand
                        // three times. The commands get a null parameter, so the view model
                        // decides which channels move. A zero difference runs nothing.
                        if (diffOrder < 0)
                        {
                            ((MainViewModel)this.DataContext).SetOrderDownButtonCommand.Execute(null);
                        }
                        else if (diffOrder > 0)
                        {
                            ((MainViewModel)this.DataContext).SetOrderUpButtonCommand.Execute(null);
                        }
                    }
                }
            }
        }

        private void MainListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only while the left button is held and the pointer has moved past the
            // system minimum drag distance, on either axis, from the point recorded at mouse-down.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point position = e.GetPosition(null);

                if (Math.Abs(position.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    BeginMainViewDrag(e);
                }
            }
        }

        private void BeginMainViewDrag(MouseEventArgs e)
        {
            var channelViewModels = ((MainViewModel)this.DataContext).SelectedChannels;
            // With nothing selected no drag starts, so a plain click-and-move does nothing.
            if (channelViewModels == null || channelViewModels.Count == 0)
            {
                return;
            }
            // The data object carries the view model's selection collection under a custom format
            // that only MainListView_Drop recognises.
            DataObject dragData = new DataObject("mainListViewChannels", channelViewModels);
            // DoDragDrop blocks until the drop ends, so the target's Drop handler runs inside this
            // call.
            DragDrop.DoDragDrop(MainListView, dragData, DragDropEffects.Move);
        }

        /// <summary>
        /// Shared by both lists. Each list's mouse-down overwrites it, and both PreviewMouseMove
        /// handlers measure from it.
        /// </summary>
        private Point _startPoint;

        private void MainListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);
        }


        private void ClicDecListView_Drop(object sender, DragEventArgs e)
        {
            // Mirrors MainListView_Drop, with dropped .mp3 files added as ClicDec channels.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files.All(f => Path.GetExtension(f).Equals(".mp3")))
                {
                    ((MainViewModel)this.DataContext).AddClicDecChannelsFromFileNames(files);
                }
            }
            else if (e.Data.GetDataPresent("clicDecListViewChannels"))
            {
                // Get the ListViewItem under the drop point
                ListViewItem listViewItem = FindParent<ListViewItem>(e.OriginalSource as DependencyObject);

                if (listViewItem != null)
                {
                    var destinationChannel = listViewItem.Content as ChannelViewModel;
                    var sourceChannels = e.Data.GetData("clicDecListViewChannels") as List<ChannelViewModel>;
                    var destinationOrder = destinationChannel.Order;
                    var firstSourceOrder = sourceChannels.Min(c => c.Order);

                    // Same stepping as in MainListView_Drop, using the ClicDec order commands.
                    var diffOrder = destinationOrder - firstSourceOrder;

                    for (int i = 0; i < Math.Abs(diffOrder); i++)
                    {
                        if (diffOrder < 0)
                        {
                            ((MainViewModel)this.DataContext).SetClicDecOrderDownButtonCommand.Execute(null);
                        }
                        else if (diffOrder > 0)
                        {
                            ((MainViewModel)this.DataContext).SetClicDecOrderUpButtonCommand.Execute(null);
                        }
                    }
                }
            }
        }

        private void ClicDecListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point position = e.GetPosition(null);

                if (Math.Abs(position.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    BeginClicDecViewDrag(e);
                }
            }
        }

        private void BeginClicDecViewDrag(MouseEventArgs e)
        {
            var channelViewModels = ((MainViewModel)this.DataContext).SelectedClicDecChannels;
            if (channelViewModels == null || channelViewModels.Count == 0)
            {
                return;
            }
            // The ClicDec format name makes ClicDecListView_Drop, and no other handler, reorder
            // these channels.
            DataObject dragData = new DataObject("clicDecListViewChannels", channelViewModels);
            DragDrop.DoDragDrop(MainListView, dragData, DragDropEffects.Move);
        }

        private void ClicDecListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);
        }


        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Delete is handled, and other keys pass through. The flag decides whether main
            // or ClicDec channels are deleted, based on which list last changed selection, not on
            // keyboard focus.
            if (e.Key == Key.Delete)
            {
                if (!clicDecListViewFocused)
	            {
		            ((MainViewModel)this.DataContext).DeleteChannelButtonCommand.Execute(null);
	            }
                else
                {
                    ((MainViewModel)this.DataContext).DeleteClicDecChannelButtonCommand.Execute(null);
                }
                
            }
        }



        /// <summary>
        /// Each of these handlers copies one text box into one Song property when the box loses
        /// focus. Text still being typed is not in Song until focus leaves the box. Tempo and
        /// Compression are stored as raw text, with no parsing.
        /// </summary>
        private void TitleTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).Song.Title = this.TitleTextBox.Text;
        }

        private void ArtistTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).Song.Artist = this.ArtistTextBox.Text;
        }

        private void TempoTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).Song.Tempo = this.TempoTextBox.Text;
        }

        private void KeyTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).Song.Key = this.KeyTextBox.Text;
        }

        private void CompressionTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).Song.Compression = this.CompressionTextBox.Text;
        }

        private void OriginalArtistTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).Song.OriginalArtist = this.OriginalArtistTextBox.Text;
        }

        private void ArrangementsTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).Song.Arrangements = this.ArrangementsTextBox.Text;
        }

        private void ProductionTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).Song.Production = this.ProductionTextBox.Text;
        }

        private void ParticipantsTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).Song.Participants = this.ParticipantsTextBox.Text;
        }

        private void AssigneesTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).Song.Assignees = this.AssigneesTextBox.Text;
        }

        private void ExtraInfosTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).Song.ExtraInfos = this.ExtraInfosTextBox.Text;
        }

        private void ISRCTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).Song.ISRC = this.ISRCTextBox.Text;
        }

        private void QuitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Close raises Closing, so quitting from the menu shows the same confirmation as the
            // window's close button.
            this.Close();
        }

        /// <summary>
        /// Walks up the visual tree one parent per recursive call. It returns the nearest ancestor
        /// of type T, never the child itself, or null once the root is passed. The drop handlers
        /// use it to get from the element under the pointer to its ListViewItem.
        /// </summary>
        public T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return FindParent<T>(parentObject);
            }
        }
    }
}
