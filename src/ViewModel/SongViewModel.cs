/*
 * Wraps a Song model for data binding. Its text fields are exposed with placeholder text when they
 * are empty, and its two channel lists are exposed as collections of ChannelViewModel. Property
 * setters write straight to the model and raise change notifications. The channel collections are
 * edited on their own and are copied back into the model only when ValidateChannels runs.
 */
using System;
using GalaSoft.MvvmLight;
using MultitrackPlayer.Model;
using System.Collections.ObjectModel;

namespace WmpCreator.ViewModel
{
    public class SongViewModel: ViewModelBase
    {
        #region Private fields
        /// <summary>
        /// The same model instance is shared, not copied: the Song property returns it, and the
        /// setters change it in place.
        /// </summary>
        private Song song;
        /// <summary>
        /// Created lazily by the Channels getter, so the constructor can add to it without setting
        /// it up first.
        /// </summary>
        private ObservableCollection<ChannelViewModel> channels;
        private ObservableCollection<ChannelViewModel> clicDecChannels;
        #endregion

        #region Constructors
        public SongViewModel() : base()
        {
            song = new Song();
        }
        /// <summary>
        /// Changes the channels it is given: each FilePath gets folderPath added in front by
        /// concatenation. So folderPath needs a trailing separator, and wrapping the same Song
        /// twice adds the prefix twice.
        /// </summary>
        public SongViewModel(Song model, string folderPath)
        {
            song = model;
            foreach (Channel channel in song.Channels)
            {
                channel.FilePath = folderPath + channel.FilePath;
                Channels.Add(new ChannelViewModel(channel));
            }
            foreach (Channel channel in song.ClicDecChannels)
            {
                channel.FilePath = folderPath + channel.FilePath;
                ClicDecChannels.Add(new ChannelViewModel(channel));
            }
        }
        #endregion

        #region Public fields

        public Song Song { get { return song; } }
        public string Artist
        {
            get
            {
                // Returns the placeholder when the model value is null or empty, so bound controls
                // show "Artiste" instead of a blank field. To find out whether a real value
                // exists, read Song.Artist, not this property.
                if (song.Artist != null && !song.Artist.Equals(""))
                    return song.Artist;
                else return "Artiste";
            }
            // The setter stores whatever it receives, placeholder text included, and then notifies
            // bindings.
            set { song.Artist = value; RaisePropertyChanged("Artist"); }
        }
        public string OriginalArtist
        {
            get 
            {
                if (song.OriginalArtist != null && !song.OriginalArtist.Equals(""))
                    return song.OriginalArtist;
                else
                    return "Interprète original"; 
            }
            set 
            { 
                song.OriginalArtist = value;
                RaisePropertyChanged("OriginalArtist");
            }
        }
        public string Title
        {
            get
            {
            // Same rule as Artist. A title made only of spaces counts as set, because only null
            // and the empty string fall back to the placeholder.
            if (song.Title != null && !song.Title.Equals(""))
                    return song.Title;
                return "Titre (obligatoire)";
            }
            set { song.Title = value; RaisePropertyChanged("Title"); }
        }
        public string Tempo
        {
            get
            {
                if (song.Tempo != null && !song.Tempo.Equals(""))
                    return song.Tempo;
                else
                    return "Tempo";
            }
            set { song.Tempo = value; RaisePropertyChanged("Tempo"); }
        }
        public string Key
        {
            get
            {
                if (song.Key != null && !song.Key.Equals(""))
                    return song.Key;
                return "Tonalité";
            }
            set { song.Key = value; RaisePropertyChanged("Key"); }
        }
        public string Arrangements
        {
            get
            {
                if (song.Arrangements != null && !song.Arrangements.Equals(""))
                    return song.Arrangements;
                return "Arrangements";
            }
            set { song.Arrangements = value; RaisePropertyChanged("Arrangements"); }
        }
        public string Production
        {
            get
            {
                if (song.Production != null && !song.Production.Equals(""))
                    return song.Production;
                return "Production";
            }
            set { song.Production = value; RaisePropertyChanged("Production"); }
        }
        public string Participants
        {
            get
            {
                if (song.Participants != null && !song.Participants.Equals(""))
                    return song.Participants;
                return "Intervenants";
            }
            set { song.Participants = value; RaisePropertyChanged("Participants"); }
        }
        public string Assignees
        {
            get
            {
                if (song.Assignees != null && !song.Assignees.Equals(""))
                    return song.Assignees;
                return "Ayants droits";
            }
            set { song.Assignees = value; RaisePropertyChanged("Assignees"); }
        }
        public string Compression
        {
            get
            {
                if (song.Compression != null && !song.Compression.Equals(""))
                    return song.Compression;
                return "Compression";
            }
            set { song.Compression = value; RaisePropertyChanged("Compression"); }
        }
        public string ExtraInfos
        {
            get
            {
                if (song.ExtraInfos != null && !song.ExtraInfos.Equals(""))
                    return song.ExtraInfos;
                return "Infos complémentaires";
            }
            set { song.ExtraInfos = value; RaisePropertyChanged("ExtraInfos"); }
        }
        public string ISRC
        {
            get
            {
                 if (song.ISRC != null && !song.ISRC.Equals(""))
                    return song.ISRC;
                 return "Numéro ISRC";
            }
            set { song.ISRC = value; RaisePropertyChanged("ISRC"); }
        }

        public ObservableCollection<ChannelViewModel> Channels
        {
            get 
            { 
                // Lazy creation means these getters never return null, even after the
                // parameterless constructor.
                if (channels == null)
                    channels = new ObservableCollection<ChannelViewModel>();
                return channels;
            }
        }
        public ObservableCollection<ChannelViewModel> ClicDecChannels
        {
            get
            {
                if (clicDecChannels == null)
                    clicDecChannels = new ObservableCollection<ChannelViewModel>();
                return clicDecChannels;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Replaces both model lists with new ones built from the view model collections, in their
        /// current order. Channels added, removed or reordered in the UI reach the Song only after
        /// this call. Each entry added is the Channel reference held by its ChannelViewModel.
        /// </summary>
        public void ValidateChannels()
        {
            song.Channels = new System.Collections.ObjectModel.Collection<Channel>();
            foreach (ChannelViewModel channel in Channels)
            {
                song.Channels.Add(channel.Channel);
            }
            song.ClicDecChannels = new System.Collections.ObjectModel.Collection<Channel>();
            foreach (ChannelViewModel channel in ClicDecChannels)
            {
                song.ClicDecChannels.Add(channel.Channel);
            }
        }
        /// <summary>
        /// Lets outside code raise a notification for any property name, for example after changing
        /// the Song model directly, since that skips the setters.
        /// </summary>
        public void RaiseSongInfoChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
        #endregion

    }
}
