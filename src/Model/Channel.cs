/*
 * Holds one track of a song as plain settable properties, so XmlSerializer can write and read it
 * inside Song. Volume, Pan, Solo and Mute each have a separate Default counterpart.
 */
namespace MultitrackPlayer.Model
{
    public class Channel
    {
        public int Order { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The tests save a bare file name here, and SongViewModel prefixes the extraction folder
        /// when a song is opened.
        /// </summary>
        public string FilePath { get; set; }
        public double Volume { get; set; }
        public double DefaultVolume { get; set; }
        public double Pan { get; set; }
        public double DefaultPan { get; set; }
        public bool Solo { get; set; }
        public bool DefaultSolo { get; set; }
        public bool Mute { get; set; }
        public bool DefaultMute { get; set; }
        public bool Out1 { get; set; }
        public bool Out2 { get; set; }
        public bool Out3 { get; set; }
        public bool Out4 { get; set; }
        public bool Out5 { get; set; }
        public bool Out6 { get; set; }
        public bool Out7 { get; set; }
        public bool Out8 { get; set; }
    }
}
