/*
 * Backs the main window of a tool that builds a song package from two ordered lists of MP3 tracks
 * held by a SongViewModel: regular channels and ClicDec channels. Saving writes an uncompressed
 * zip with the .mt16 extension, holding every audio file plus an XML config of the song. Opening a
 * package empties the app temp folder, checks that every entry stays inside it, extracts there and
 * deserializes the config into a new SongViewModel. Commands are built lazily and bound to
 * buttons, and their CanExecute checks read Song and the two selection lists. Each track's Order
 * is its 1-based list position, kept in step by UpdateChannelsOrders after every remove or move.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

using WmpCreator.Model;
using WmpCreator.Helpers;

using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using Ionic.Zip;
using MultitrackPlayer.Model;
using System.Xml.Serialization;
using System.Windows;
using System.Diagnostics;
using System.Reflection;

namespace WmpCreator.ViewModel
{
    /// <summary>
    /// State shared by the commands: the lazily created song, the two selection lists,
    /// CurrentSongFile and the loading dialog that both zip progress handlers open and close.
    /// CurrentSongFile is set only when a package is opened and is cleared on reset, so a plain
    /// Save As never changes it.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region constructor
        public MainViewModel()
        {
            // Autocompletion data is loaded once here, and ImportAutoCompletion replaces it later.
            var autoCompletionHelper = new AutoCompletionHelper();
            autoCompletion = autoCompletionHelper.GetAutoCompletion();

            // Both selection lists start empty rather than null, so CanExecute checks that read
            // Count work before any selection is made.
            SelectedChannels = new List<ChannelViewModel>();
            SelectedClicDecChannels = new List<ChannelViewModel>();
        }
        #endregion
        
        #region properties
        /// <summary>
        /// A relative name, so saving writes the config in the process's current directory and adds
        /// it at the zip root under this name. Opening then reads the same name from the temp
        /// folder after extraction.
        /// </summary>
        private String tempConfigFileName = "config.xml";
        private SongViewModel song;

        public string CurrentSongFile { get; private set; }
        public string EnteredSerialKey { get; set; }

        private AutoCompletion autoCompletion;
        public AutoCompletion AutoCompletion
        {
            get
            {
                return autoCompletion;
            }
            private set
            {
                autoCompletion = value;
                RaisePropertyChanged("AutoCompletion");
            }
        }

        /// <summary>
        /// Never returns null: setting null, as ResetSong and DoOpenSong do, raises the change, and
        /// the next read creates a fresh empty SongViewModel.
        /// </summary>
        public SongViewModel Song
        {
            get
            {
                if (song == null)
                {
                    song = new SongViewModel();
                }
                return song;
            }
            set
            {
                song = value;
                RaisePropertyChanged("Song");
            }
        }


        private List<ChannelViewModel> selectedChannels;
        public List<ChannelViewModel> SelectedChannels
        {
            get
            {
                return selectedChannels;
            }
            set
            {
                selectedChannels = value;
                RaisePropertyChanged("SelectedChannels");
            }
        }

        private List<ChannelViewModel> selectedClicDecChannels;
        public List<ChannelViewModel> SelectedClicDecChannels
        {
            get
            {
                return selectedClicDecChannels;
            }
            set
            {
                selectedClicDecChannels = value;
                RaisePropertyChanged("SelectedClicDecChannels");
            }
        }

        /// <summary>
        /// True only when there is at least one regular channel and every track in both lists has
        /// the first regular channel's Weight. For example, weights 500,500 with ClicDec 500 give
        /// true, a ClicDec weight of 480 gives false, and ClicDec tracks with no regular channels
        /// give false. The value is recomputed on each read, so code that changes the lists raises
        /// its change notification by name.
        /// </summary>
        public bool IsChannelSizeOk
        {
            get
            {
                if (Song.Channels.Count > 0)
                {
                    long firstSize = Song.Channels[0].Weight;

                    return Song.Channels.All(s => s.Weight == firstSize) &&
                            Song.ClicDecChannels.All(s => s.Weight == firstSize);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Version of the running assembly, read fresh on each access.
        /// </summary>
        public string AppVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }
        #endregion

        #region commands
        /// <summary>
        /// Each command is created on first read and then reused. When a command has a second
        /// delegate, it is enabled only while that delegate returns true.
        /// </summary>
        private RelayCommand addChannelsButtonCommand;
        public RelayCommand AddChannelsButtonCommand
        {
            get
            {
                if (addChannelsButtonCommand == null)
                {
                    addChannelsButtonCommand = new RelayCommand(DoAddChannels);
                }
                return addChannelsButtonCommand;
            }
        }

        private RelayCommand setOrderUpButtonCommand;
        public RelayCommand SetOrderUpButtonCommand
        {
            get
            {
                if (setOrderUpButtonCommand == null)
                {
                    setOrderUpButtonCommand = new RelayCommand(SetOrderUp, CanSetOrderUp);
                }
                return setOrderUpButtonCommand;
            }
        }

        private RelayCommand setOrderDownButtonCommand;
        public RelayCommand SetOrderDownButtonCommand
        {
            get
            {
                if (setOrderDownButtonCommand == null)
                {
                    setOrderDownButtonCommand = new RelayCommand(SetOrderDown, CanSetOrderDown);
                }
                return setOrderDownButtonCommand;
            }
        }

        private RelayCommand deleteChannelButtonCommand;
        public RelayCommand DeleteChannelButtonCommand
        {
            get
            {
                if (deleteChannelButtonCommand == null)
                {
                    deleteChannelButtonCommand = new RelayCommand(RemoveChannel, CanRemoveChannel);
                }
                return deleteChannelButtonCommand;
            }
        }

        private RelayCommand addClicDecChannelsButtonCommand;
        public RelayCommand AddClicDecChannelsButtonCommand
        {
            get
            {
                if (addClicDecChannelsButtonCommand == null)
                {
                    addClicDecChannelsButtonCommand = new RelayCommand(DoAddClicDecChannels);
                }
                return addClicDecChannelsButtonCommand;
            }
        }

        private RelayCommand setClicDecOrderDownButtonCommand;
        public RelayCommand SetClicDecOrderDownButtonCommand
        {
            get
            {
                if (setClicDecOrderDownButtonCommand == null)
                {
                    setClicDecOrderDownButtonCommand = new RelayCommand(SetClicDecOrderDown, CanSetClicDecOrderDown);
                }
                return setClicDecOrderDownButtonCommand;
            }
        }

        private RelayCommand setClicDecOrderUpButtonCommand;
        public RelayCommand SetClicDecOrderUpButtonCommand
        {
            get
            {
                if (setClicDecOrderUpButtonCommand == null)
                {
                    setClicDecOrderUpButtonCommand = new RelayCommand(SetClicDecOrderUp, CanSetClicDecOrderUp);
                }
                return setClicDecOrderUpButtonCommand;
            }
        }

        private RelayCommand deleteClicDecChannelButtonCommand;
        public RelayCommand DeleteClicDecChannelButtonCommand
        {
            get
            {
                if (deleteClicDecChannelButtonCommand == null)
                {
                    deleteClicDecChannelButtonCommand = new RelayCommand(RemoveClicDecChannel, CanRemoveClicDecChannel);
                }
                return deleteClicDecChannelButtonCommand;
            }
        }

        private RelayCommand saveSongButtonCommand;
        public RelayCommand SaveSongButtonCommand
        {
            get
            {
                if (saveSongButtonCommand == null)
                {
                    saveSongButtonCommand = new RelayCommand(SaveSong, CanSaveSong);
                }
                return saveSongButtonCommand;
            }
        }

        private RelayCommand saveSongOnCurrentFileButtonCommand;
        public RelayCommand SaveSongOnCurrentFileButtonCommand
        {
            get
            {
                if (saveSongOnCurrentFileButtonCommand == null)
                {
                    saveSongOnCurrentFileButtonCommand = new RelayCommand(SaveSongOnCurrentFile, CanSaveSongOnCurrentFile);
                }
                return saveSongOnCurrentFileButtonCommand;
            }
        }

        private RelayCommand resetSongButtonCommand;
        public RelayCommand ResetSongButtonCommand
        {
            get
            {
                if (resetSongButtonCommand == null)
                {
                    resetSongButtonCommand = new RelayCommand(ResetSong);
                }
                return resetSongButtonCommand;
            }
        }

        private RelayCommand openSongButtonCommand;
        public RelayCommand OpenSongButtonCommand
        {
            get
            {
                if (openSongButtonCommand == null)
                {
                    openSongButtonCommand = new RelayCommand(OpenSong);
                }
                return openSongButtonCommand;
            }
        }

        private RelayCommand newSongButtonCommand;
        public RelayCommand NewSongButtonCommand
        {
            get
            {
                if (newSongButtonCommand == null)
                {
                    // New and Reset both run ResetSong, so they behave the same, confirmation
                    // prompt included.
                    newSongButtonCommand = new RelayCommand(ResetSong);
                }
                return newSongButtonCommand;
            }
        }

        private RelayCommand importAutocompletionCommand;
        public RelayCommand ImportAutocompletionCommand
        {
            get
            {
                if (importAutocompletionCommand == null)
                {
                    importAutocompletionCommand = new RelayCommand(ImportAutoCompletion);
                }
                return importAutocompletionCommand;
            }
        }

        private RelayCommand exportAutocompletionCommand;
        public RelayCommand ExportAutocompletionCommand
        {
            get
            {
                if (exportAutocompletionCommand == null)
                {
                    exportAutocompletionCommand = new RelayCommand(ExportAutoCompletion);
                }
                return exportAutocompletionCommand;
            }
        }

        private RelayCommand quitCommand;
        public RelayCommand QuitCommand
        {
            get
            {
                if (quitCommand == null)
                {
                    quitCommand = new RelayCommand(DoQuit);
                }
                return quitCommand;
            }
        }

        private RelayCommand onlineHelpCommand;
        public RelayCommand OnlineHelpCommand
        {
            get
            {
                if (onlineHelpCommand == null)
                {
                    onlineHelpCommand = new RelayCommand(DoOpenOnlineHelp);
                }
                return onlineHelpCommand;
            }
        }

        private RelayCommand useRightsCommand;
        public RelayCommand UseRightsCommand
        {
            get
            {
                if (useRightsCommand == null)
                {
                    useRightsCommand = new RelayCommand(DoOpenUseRights);
                }
                return useRightsCommand;
            }
        }

        private RelayCommand aProposCommand;
        public RelayCommand AProposCommand
        {
            get
            {
                if (aProposCommand == null)
                {
                    aProposCommand = new RelayCommand(DoAPropos);
                }
                return aProposCommand;
            }
        }
        #endregion

        /// <summary>
        /// Created when a save or extraction starts and closed when it ends. The handlers assume
        /// the start event fires before the end event on the same operation.
        /// </summary>
        LoadingDialog loadingDialog;

        /// <summary>
        /// Shows the serial form only when the saved key fails validation.
        /// </summary>
        public void InitSerialKey()
        {
            var helper = new ActivationHelper();
            if (!helper.ValidateSavedSerialKey())
            {
                InitSerialKeyForm();
            }
        }

        /// <summary>
        /// After the form closes with true, validates EnteredSerialKey. On an invalid key it calls
        /// itself again, so the form repeats until a key is accepted. Closing or cancelling the
        /// form shuts the application down.
        /// </summary>
        private void InitSerialKeyForm()
        {
            var helper = new ActivationHelper();
            var form = new SerialFormDialog();
            var result = form.ShowDialog();
            if (result.HasValue && result.Value)
            {
                if (helper.ValidateSerialKey(EnteredSerialKey))
                {
                    MessageBox.Show("Numéro de série valide, le logiciel est maintenant activé");
                }
                else
                {
                    MessageBox.Show("Numéro de série invalide");
                    InitSerialKeyForm();
                }
            }
            else
            {
                App.Current.Shutdown();
            }
        }

        #region commands implementation
        /// <summary>
        /// Enabled when at least two tracks exist and the highest selected Order is below the
        /// list's maximum, meaning no selected track is already last. With orders 1..4, selecting
        /// {2,4} gives 4 &lt; 4, so it is disabled; selecting {1,3} gives 3 &lt; 4, so it is
        /// enabled.
        /// </summary>
        private bool CanSetClicDecOrderUp()
        {
            if (Song.ClicDecChannels.Count < 2 || SelectedClicDecChannels.Count == 0)
            {
                return false;
            }
            else
            {
                return SelectedClicDecChannels.OrderBy(c => c.Order).Last().Order
                    < Song.ClicDecChannels.Max(channel => channel.Order);
            }

        }
        /// <summary>
        /// Mirrors the up check using the lowest selected Order against the minimum. With orders
        /// 1..4, selecting {2,3} gives 2 &gt; 1, so it is enabled; any selection that includes 1
        /// disables it.
        /// </summary>
        private bool CanSetClicDecOrderDown()
        {
            if (Song.ClicDecChannels.Count < 2 || SelectedClicDecChannels.Count == 0)
            {
                return false;
            }
            else
            {
                return SelectedClicDecChannels.OrderBy(c => c.Order).First().Order
                    > Song.ClicDecChannels.Min(channel => channel.Order);
            }

        }
        private bool CanRemoveClicDecChannel() { return SelectedClicDecChannels.Count > 0; }

        /// <summary>
        /// Lets several MP3 files be picked at once. Only a true dialog result adds tracks, and
        /// cancelling leaves the list as it was.
        /// </summary>
        private void DoAddClicDecChannels()
        {
            var dialog = new OpenFileDialog();
            dialog.DefaultExt = ".mp3";
            dialog.Filter = "Fichiers audio (.mp3)|*.mp3";
            dialog.Multiselect = true;

            var result = dialog.ShowDialog();
            if (result.HasValue)
            {
                // Open document
                if (result == true)
                {
                    AddClicDecChannelsFromFileNames(dialog.FileNames);
                }
            }
        }

        /// <summary>
        /// Each file becomes a track named after its file name without extension, appended at the
        /// end. Order is set after Add from the track's new index, so with three tracks present the
        /// next one gets Order 4. An empty array adds nothing but still raises IsChannelSizeOk.
        /// </summary>
        public void AddClicDecChannelsFromFileNames(string[] fileNames)
        {
            foreach (var fileName in fileNames)
            {
                var channel = new ChannelViewModel();
                channel.FilePath = fileName;
                channel.Name = System.IO.Path.GetFileNameWithoutExtension(fileName);
                Song.ClicDecChannels.Add(channel);
                channel.Order = Song.ClicDecChannels.IndexOf(channel) + 1;
            }
            RaisePropertyChanged("IsChannelSizeOk");
        }

        /// <summary>
        /// Loops over a copy of the selection made by FindAll, then clears the selection.
        /// Renumbering closes the gap: removing Order 2 from 1..4 leaves 1,2,3.
        /// </summary>
        private void RemoveClicDecChannel()
        {
            foreach (var channel in SelectedClicDecChannels.FindAll(c => { return true; }))
            {
                Song.ClicDecChannels.Remove(channel);
            }
            SelectedClicDecChannels.Clear();
            UpdateChannelsOrders();
            RaisePropertyChanged("IsChannelSizeOk");
        }

        private void SetClicDecOrderUp()
        {
            // The selected track furthest along goes first, so no move swaps two selected tracks
            // and undoes another.
            foreach (var channel in SelectedClicDecChannels.OrderByDescending(c => c.Order))
            {
                // Order is 1-based, so the list index is Order-1, and moving to index+1 swaps the
                // track with its next neighbour. Renumbering after each move keeps every Order
                // equal to its position for the next selected track. For example, with 1..4 and
                // {1,2} selected, track 2 moves to Order 3 and then track 1 to Order 2.
                var currentIndex = channel.Order - 1;
                var nextIndex = currentIndex + 1;
                Song.ClicDecChannels.Move(currentIndex, nextIndex);
                UpdateChannelsOrders();
            }
        }

        private void SetClicDecOrderDown()
        {
            // The lowest Order goes first, so each track moves into a free slot. With {2,3}
            // selected, track 2 moves to index 0 and then track 3 to index 1, giving Orders 1 and
            // 2.
            foreach (var channel in SelectedClicDecChannels.OrderBy(c => c.Order))
            {
                var currentIndex = channel.Order - 1;
                var nextIndex = currentIndex - 1;
                Song.ClicDecChannels.Move(currentIndex, nextIndex);
                UpdateChannelsOrders();
            }
        }

        /// <summary>
        /// Replaces AutoCompletion with the chosen XML file through the property, which raises the
        /// change, and then passes the new data to SaveFile. Cancelling keeps the current data.
        /// </summary>
        private void ImportAutoCompletion()
        {
            var dialog = new OpenFileDialog();
            dialog.DefaultExt = ".xml";
            dialog.Filter = "Fichiers de saisie automatique (.xml)|*.xml";
            dialog.Multiselect = false;
            var result = dialog.ShowDialog();
            if (result.HasValue)
            {
                // Open document
                if (result == true)
                {
                    var helper = new AutoCompletionHelper();
                    AutoCompletion = helper.GetAutoCompletionFromExternalFile(dialog.FileName);
                    helper.SaveFile(AutoCompletion);
                }
            }
        }

        /// <summary>
        /// Writes the current autocompletion data to the chosen path; a cancelled dialog writes
        /// nothing.
        /// </summary>
        private void ExportAutoCompletion()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.DefaultExt = ".xml";
            dialog.Filter = "Fichiers de saisie automatique (.xml)|*.xml";
            var result = dialog.ShowDialog();
            if (result.HasValue)
            {
                if (result == true)
                {
                    var helper = new AutoCompletionHelper();
                    helper.ExportFile(AutoCompletion, dialog.FileName);
                }
            }
        }

        private bool CanSetOrderUp()
        {
            if (Song.Channels.Count < 2 || SelectedChannels.Count == 0)
            {
                return false;
            }
            else
            {
                return SelectedChannels.OrderBy(c => c.Order).Last().Order
                    < Song.Channels.Max(channel => channel.Order);
            }

        }
        private bool CanSetOrderDown()
        {
            if (Song.Channels.Count < 2 || SelectedChannels.Count == 0)
            {
                return false;
            }
            else
            {
                return SelectedChannels.OrderBy(c => c.Order).First().Order
                    > Song.Channels.Min(channel => channel.Order);
            }

        }
        private bool CanRemoveChannel() { return SelectedChannels.Count > 0; }

        /// <summary>
        /// Requires a non-empty artist and title and equal track weights, so the save buttons stay
        /// disabled for an empty song.
        /// </summary>
        private bool CanSaveSong()
        {
            return Song.Artist != null && Song.Artist != "" &&
                Song.Title != null && Song.Title != "" &&
                IsChannelSizeOk;
        }


        /// <summary>
        /// Also requires a package opened by DoOpenSong, since CurrentSongFile is null otherwise.
        /// </summary>
        private bool CanSaveSongOnCurrentFile()
        {
            return CanSaveSong() && CurrentSongFile != null;
        }

        /// <summary>
        /// Same steps as the ClicDec removal, applied to the regular channel list.
        /// </summary>
        private void RemoveChannel()
        {
            foreach (var channel in SelectedChannels.FindAll(c => { return true; }))
            {
                Song.Channels.Remove(channel);
            }
            SelectedChannels.Clear();
            UpdateChannelsOrders();
            RaisePropertyChanged("IsChannelSizeOk");
        }

        /// <summary>
        /// Renumbers both lists from list position, starting at 1. The moves rely on this running
        /// after each step, because the next iteration reads the new Order as an index.
        /// </summary>
        private void UpdateChannelsOrders()
        {
            foreach(var channel in Song.Channels)
            {
                channel.Order = Song.Channels.IndexOf(channel)+1;
            }
            foreach (var channel in Song.ClicDecChannels)
            {
                channel.Order = Song.ClicDecChannels.IndexOf(channel) + 1;
            }
        }

        private void DoAddChannels()
        {
            var dialog = new OpenFileDialog();
            dialog.DefaultExt = ".mp3";
            dialog.Filter = "Fichiers audio (.mp3)|*.mp3";
            dialog.Multiselect = true;

            var result = dialog.ShowDialog();
            if (result.HasValue)
            {
                // Open document
                if (result == true)
                {
                    AddChannelsFromFileNames(dialog.FileNames);
                }
            }
        }

        /// <summary>
        /// Same as the ClicDec variant, applied to the regular channels: appended tracks get Order
        /// equal to their 1-based position.
        /// </summary>
        public void AddChannelsFromFileNames(string[] fileNames)
        {
            foreach (var fileName in fileNames)
            {
                var channel = new ChannelViewModel();
                channel.FilePath = fileName;
                channel.Name = System.IO.Path.GetFileNameWithoutExtension(fileName);
                Song.Channels.Add(channel);
                channel.Order = Song.Channels.IndexOf(channel) + 1;
            }
            RaisePropertyChanged("IsChannelSizeOk");
        }

        /// <summary>
        /// The highest Order moves first so adjacent selected tracks don't swap with each other.
        /// Renumbering after each move keeps Order usable as an index.
        /// </summary>
        private void SetOrderUp()
        {
            foreach (var channel in SelectedChannels.OrderByDescending(c => c.Order))
            {
                var currentIndex = channel.Order - 1;
                var nextIndex = currentIndex + 1;
                Song.Channels.Move(currentIndex, nextIndex);
                UpdateChannelsOrders();
            }
        }

        /// <summary>
        /// Moves the lowest Order first, the mirror of SetOrderUp.
        /// </summary>
        private void SetOrderDown()
        {
            foreach(var channel in SelectedChannels.OrderBy(c => c.Order))
            {
                var currentIndex = channel.Order-1;
                var nextIndex = currentIndex - 1;
                Song.Channels.Move(currentIndex, nextIndex);
                UpdateChannelsOrders();
            }
        }

        /// <summary>
        /// Refuses to save while the title still equals a fixed text, then asks for a target path.
        /// This path is passed to DoSaveSong only and does not become CurrentSongFile.
        /// </summary>
        private void SaveSong()
        {
            if (song.Title.Equals("Titre (obligatoire)"))
            {
                MessageBox.Show("Avant de sauvegarder un MT16, vous devez renseigner son titre.");
                return;
            }
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Fichier MT16|*.mt16";
            dialog.ValidateNames = true;
            var result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                var zipFilePath = dialog.FileName;
                DoSaveSong(zipFilePath);
            }
        }

        private void SaveSongOnCurrentFile()
        {
            DoSaveSong(CurrentSongFile);
        }

        /// <summary>
        /// Builds the package in one pass: adds the audio files, serializes the config with bare
        /// file names, restores the full paths, then writes the zip and updates autocompletion.
        /// </summary>
        private void DoSaveSong(string filePath)
        {
            using (var zip = new ZipFile())
            {
                // No compression, so audio entries are stored as they are.
                zip.CompressionLevel = Ionic.Zlib.CompressionLevel.None;
                foreach (var channel in Song.Channels)
                {
                    // An empty directory name puts each audio file at the zip root, where
                    // extraction places it directly in the temp folder.
                    zip.AddFile(channel.FilePath, "");
                }
                foreach (var channel in Song.ClicDecChannels)
                {
                    zip.AddFile(channel.FilePath, "");
                }
                // Each FilePath is replaced by its bare file name while the config is serialized,
                // so the saved song refers to the root entries. The full paths are kept by list
                // position so they can be put back.
                var oldChannelsPaths = new System.Collections.ObjectModel.Collection<String>();
                var oldClicDecChannelsPaths = new System.Collections.ObjectModel.Collection<String>();
                foreach (var channel in Song.Channels)
                {
                    oldChannelsPaths.Add(channel.FilePath);
                    channel.FilePath = Path.GetFileName(channel.FilePath);
                }
                foreach (var channel in Song.ClicDecChannels)
                {
                    oldClicDecChannelsPaths.Add(channel.FilePath);
                    channel.FilePath = Path.GetFileName(channel.FilePath);
                }
                Song.ValidateChannels();
                XmlSerializer serializer = new XmlSerializer(typeof(MultitrackPlayer.Model.Song));
                // The config goes to the working directory under tempConfigFileName. It is deleted
                // only in HandleSongSaving on Saving_Completed, after Save has written the
                // archive.
                var streamWriter = new StreamWriter(tempConfigFileName);
                serializer.Serialize(streamWriter, Song.Song);
                streamWriter.Close();

                zip.AddFile(tempConfigFileName);
                // Paths are restored by index, which works because neither list is reordered
                // between capture and restore.
                foreach (var channel in Song.Channels)
                {
                    channel.FilePath = oldChannelsPaths.ElementAt(song.Channels.IndexOf(channel));
                }
                foreach (var channel in Song.ClicDecChannels)
                {
                    channel.FilePath = oldClicDecChannelsPaths.ElementAt(song.ClicDecChannels.IndexOf(channel));
                }
                // Subscribed just before Save, so the loading dialog opens and closes around the
                // archive write.
                zip.SaveProgress += this.HandleSongSaving;
                zip.Save(filePath);
                var autoCompletionHelper = new AutoCompletionHelper();
                // After the write, the saved song is passed with the current data to
                // SaveAutoCompletion.
                autoCompletionHelper.SaveAutoCompletion(Song.Song, AutoCompletion);
            }
        }

        private void OpenSong()
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "Fichier MT16|*.mt16";
            dialog.Multiselect = false;
            var result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                DoOpenSong(dialog.FileName);
            }
        }

        /// <summary>
        /// Resets the song and empties the temp folder first, so files from an earlier package
        /// don't mix with the new one. Public, so a package can also be opened by path without the
        /// dialog.
        /// </summary>
        public void DoOpenSong(string fileName)
        {
            Song = null;
            CleanAppDir();
            //open zip
            using (ZipFile zip = ZipFile.Read(fileName))
            {
                // Every entry is checked before anything is extracted, so one entry such as
                // ..\a.mp3 that resolves outside the temp folder throws and no file is written.
                foreach (ZipEntry entry in zip.Entries)
                {
                    if (!IsInsideFolder(App.AppDataTempFolder, entry.FileName))
                    {
                        throw new InvalidDataException("Le fichier MT16 contient une entrée invalide : " + entry.FileName);
                    }
                }
                zip.ExtractProgress += this.HandleSongOpening;
                zip.ExtractAll(App.AppDataTempFolder);
                //config.deserialize
                XmlSerializer serializer = new XmlSerializer(typeof(MultitrackPlayer.Model.Song));
                // This relies on DoSaveSong storing the configuration under tempConfigFileName at
                // the package root, next to the audio files.
                MultitrackPlayer.Model.Song song;
                // The path is built by plain concatenation, so AppDataTempFolder must end with a
                // directory separator.
                using (StreamReader reader = new StreamReader(App.AppDataTempFolder + tempConfigFileName))
                {
                    song = (MultitrackPlayer.Model.Song)serializer.Deserialize(reader);
                }
                // The temp folder is passed along with the bare file names from the config.
                // CurrentSongFile is set so that saving on the current file overwrites this
                // package.
                Song = new SongViewModel(song, App.AppDataTempFolder);
                CurrentSongFile = fileName;
                RaisePropertyChanged("IsChannelSizeOk");
            }
        }

        private void DoQuit()
        {
            App.Current.Shutdown();
        }

        /// <summary>
        /// Resolves both paths to full form, then checks the prefix without regard to case. For
        /// example, base C:\T becomes C:\T\, entry a.mp3 gives C:\T\a.mp3 and returns true, while
        /// ..\a.mp3 gives C:\a.mp3 and returns false. The added trailing separator stops C:\T2\x
        /// from matching C:\T. A null or empty base means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string entryName)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            var targetPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Opens the loading dialog before extraction starts and closes it once every entry is
        /// extracted; other progress events are ignored.
        /// </summary>
        private void HandleSongOpening(object sender, ExtractProgressEventArgs e)
        {
            if (e.EventType == ZipProgressEventType.Extracting_BeforeExtractAll)
            {
                loadingDialog = new LoadingDialog();
                loadingDialog.Show();
            }
            else if (e.EventType == ZipProgressEventType.Extracting_AfterExtractAll)
            {
                loadingDialog.Close();
            }
        }

        /// <summary>
        /// On completion it also deletes the temporary config, which must stay on disk until the
        /// archive is written, and then confirms creation to the user.
        /// </summary>
        private void HandleSongSaving(object sender, SaveProgressEventArgs e)
        {
            if (e.EventType == ZipProgressEventType.Saving_Started)
            {
                loadingDialog = new LoadingDialog();
                loadingDialog.Show();
            }
            else if (e.EventType == ZipProgressEventType.Saving_Completed)
            {
                File.Delete(tempConfigFileName);
                loadingDialog.Close();
                MessageBox.Show("Fichier MT16 créé", "Création terminée", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Opens a fixed web page through the shell's default handler.
        /// </summary>
        private void DoOpenUseRights()
        {
            Process.Start("http://solratix.com/creator-droits-d-utilisation.html");
        }

        private void DoOpenOnlineHelp()
        {
            Process.Start("http://solratix.com/creator-aide-en-ligne.html");
        }

        /// <summary>
        /// Shows the about window without blocking, so the main window stays usable.
        /// </summary>
        private void DoAPropos()
        {
            var aPropos = new AProposWindow();
            aPropos.Show();
        }

        /// <summary>
        /// Only a Yes answer clears the song; any other answer keeps the current work.
        /// </summary>
        private void ResetSong()
        {
            var result = MessageBox.Show("Ecraser le morceau en cours?", "Nouveau morceau", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result.Equals(MessageBoxResult.Yes))
            {
                this.Song = null;
                // The new song has no package yet, so saving on the current file cannot overwrite
                // the one opened before.
                CurrentSongFile = null;
            }
        }
        #endregion

        /// <summary>
        /// Deletes only the files directly inside the temp folder, not its subfolders, and does
        /// nothing if the folder does not exist.
        /// </summary>
        private void CleanAppDir()
        {
            if (System.IO.Directory.Exists(App.AppDataTempFolder))
            {
                foreach (string file in System.IO.Directory.GetFiles(App.AppDataTempFolder))
                {
                    System.IO.File.Delete(file);
                }
            }
        }

        #region other

        /// <summary>
        /// Also empties the temp folder, so extracted audio does not outlive the view model.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            CleanAppDir();
        }
        #endregion
    }
}
