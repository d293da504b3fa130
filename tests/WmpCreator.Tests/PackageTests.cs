/*
 * Round-trips package data through XmlSerializer and checks a track's size weight. The first test
 * mimics saving a song by serializing SongViewModel.Song, then reopens it against an extraction
 * folder. It expects both channel lists back in order, with their paths resolved. The second test
 * writes and reads AutoCompletion suggestion lists. The third checks ChannelViewModel.Weight on a
 * real temporary file and again after the file is deleted.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MultitrackPlayer.Model;
using WmpCreator.Model;
using WmpCreator.ViewModel;
using Xunit;

namespace WmpCreator.Tests
{
    public class PackageTests
    {
        /// <summary>
        /// Builds a track whose Name is the file name without its extension, so "voix.mp3" gives
        /// "voix".
        /// </summary>
        static ChannelViewModel Track(string filePath, int order)
        {
            return new ChannelViewModel { FilePath = filePath, Name = Path.GetFileNameWithoutExtension(filePath), Order = order };
        }

        [Fact]
        public void ConfigurationWrittenAndReadGivesBothListsBackInOrder()
        {
            // As DoSaveSong does: bare file names, ValidateChannels, then XmlSerializer.
            var saved = new SongViewModel { Title = "Titre", Artist = "Artiste" };
            saved.Channels.Add(Track("voix.mp3", 1));
            saved.Channels.Add(Track("basse.mp3", 2));
            saved.ClicDecChannels.Add(Track("clic.mp3", 1));
            saved.ClicDecChannels.Add(Track("decompte.mp3", 2));
            saved.ValidateChannels();
            var serializer = new XmlSerializer(typeof(Song));
            var xml = new StringWriter();
            serializer.Serialize(xml, saved.Song);

            // As DoOpenSong does: read back, then resolve the names against the extraction folder.
            var song = (Song)serializer.Deserialize(new StringReader(xml.ToString()));
            // The folder ends with the separator because it is prefixed directly to each stored
            // name, so "basse.mp3" becomes "extrait" plus separator plus "basse.mp3".
            var opened = new SongViewModel(song, "extrait" + Path.DirectorySeparatorChar);

            Assert.Equal("Titre", opened.Title);
            Assert.Equal(new[] { "voix", "basse" }, opened.Channels.Select(c => c.Name));
            // Order values must survive serialization as well as the list positions.
            Assert.Equal(new[] { 1, 2 }, opened.Channels.Select(c => c.Order));
            Assert.Equal("extrait" + Path.DirectorySeparatorChar + "basse.mp3", opened.Channels[1].FilePath);
            Assert.Equal(new[] { "clic", "decompte" }, opened.ClicDecChannels.Select(c => c.Name));
            Assert.Equal("extrait" + Path.DirectorySeparatorChar + "decompte.mp3", opened.ClicDecChannels[1].FilePath);
        }

        [Fact]
        public void SuggestionsWrittenAndReadKeepTheirLists()
        {
            // As AutoCompletionHelper saves, exports and imports them.
            var suggestions = new AutoCompletion();
            suggestions.TitleStrings.Add("Titre");
            // An ISRC-like string with dashes is stored and expected back unchanged.
            suggestions.ISRCStrings.Add("FR-ABC-26-00001");
            var serializer = new XmlSerializer(typeof(AutoCompletion));
            var xml = new StringWriter();
            serializer.Serialize(xml, suggestions);

            var read = (AutoCompletion)serializer.Deserialize(new StringReader(xml.ToString()));

            Assert.Equal(new[] { "Titre" }, read.TitleStrings);
            Assert.Equal(new[] { "FR-ABC-26-00001" }, read.ISRCStrings);
        }

        [Fact]
        public void WeightIsTheFileLengthInThousandsTruncated()
        {
            var file = Path.GetTempFileName();
            // A length of 2047 gives 2047 / 1000 = 2.047, truncated to 2. Dividing by 1024 instead
            // would give 1.
            File.WriteAllBytes(file, new byte[2047]);
            try
            {
                Assert.Equal(2, Track(file, 1).Weight);
            }
            finally
            {
                // Deleting in finally removes the file even if the assertion fails, and the later
                // check relies on the file being gone.
                File.Delete(file);
            }
            // A track whose file was moved or deleted has no size, and reading it does not throw.
            Assert.Equal(0, Track(file, 1).Weight);
        }
    }
}
