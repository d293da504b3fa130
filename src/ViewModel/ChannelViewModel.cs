using GalaSoft.MvvmLight;
using MultitrackPlayer;
using MultitrackPlayer.Model;
using System.IO;

namespace WmpCreator.ViewModel
{
    public class ChannelViewModel : ViewModelBase
    {
        #region フィールド

        /// <summary>
        /// チャンネルデータ
        /// </summary>
        private Channel channel;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// 既定のコンストラクタ
        /// </summary>
        public ChannelViewModel()
        {
            // Seeds a new track with full volume, centred pan, solo and mute off, and output to
            // channels 1 and 2 only. Each default value matches its live value, so a reset starts
            // from the same state.
            channel = new Channel();
            channel.Volume = 1;
            channel.DefaultVolume = 1;
            channel.Pan = 0;
            channel.DefaultPan = 0;
            channel.Solo = false;
            channel.DefaultSolo = false;
            channel.Mute = false;
            channel.DefaultMute = false;
            channel.Out1 = true;
            channel.Out2 = true;
            channel.Out3 = false;
            channel.Out4 = false;
            channel.Out5 = false;
            channel.Out6 = false;
            channel.Out7 = false;
            channel.Out8 = false;
        }

        /// <summary>
        /// チャンネルを指定するコンストラクタ
        /// </summary>
        /// <param name="channel">チャンネル</param>
        public ChannelViewModel(Channel channel)
        {
            // Wraps the given channel without copying, so edits through this view model change
            // that object directly.
            this.channel = channel;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// チャンネルを取得する
        /// </summary>
        public Channel Channel
        {
            get { return channel; }
        }

        /// <summary>
        /// 並び順のインデックス
        /// </summary>
        public int Order
        {
            // Setters raise PropertyChanged only after the model is updated, so bindings read the
            // new value.
            get { return channel.Order; }
            set
            {
                channel.Order = value;
                RaisePropertyChanged("Order");
            }
        }
      
        /// <summary>
        /// チャンネル名
        /// </summary>
        public string Name
        {
            get { return channel.Name; }
            set
            {
                channel.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// オーディオファイルのパス
        /// </summary>
        public string FilePath
        {
            get { return channel.FilePath; }
            set
            {
                channel.FilePath = value;
                RaisePropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// サイズ（KB）
        /// </summary>
        public long Weight
        {
            // Reads the file size from disk on every get, so the result follows the file, not the
            // model. Divides by 1000, not 1024, and truncates: 1,999 bytes gives 1. No change
            // notification is raised here. No path or a missing file gives 0.
            get { return File.Exists(this.FilePath) ? (new FileInfo(this.FilePath).Length) / 1000 : 0; }
        }

        #endregion
    }
}
