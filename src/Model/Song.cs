/*
 * Describes a song as string metadata plus two ordered channel lists, in a shape XmlSerializer can
 * write to and read back from a package configuration.
 */
using System.Collections.ObjectModel;

namespace MultitrackPlayer.Model
{
    public class Song
    {
        public string Title { get; set; }
        public string Artist { get; set; }
        public string Tempo { get; set; }
        public string Key { get; set; }
        public string Compression { get; set; }
        public string OriginalArtist { get; set; }
        public string Arrangements { get; set; }
        public string Production { get; set; }
        public string Participants { get; set; }
        public string Assignees { get; set; }
        public string ExtraInfos { get; set; }
        public string ISRC { get; set; }
        public Collection<Channel> Channels { get; set; }
        public Collection<Channel> ClicDecChannels { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so view models and tests can add channels
        /// straight away without creating the collections first.
        /// </summary>
        public Song()
        {
            Channels = new Collection<Channel>();
            ClicDecChannels = new Collection<Channel>();
        }
    }
}
