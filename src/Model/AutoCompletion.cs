/*
 * Holds the suggestion lists for the song metadata fields, one string collection per field, and is
 * the object that AutoCompletionHelper reads and writes with XmlSerializer.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace WmpCreator.Model
{
    public class AutoCompletion
    {
      /// <summary>
      /// The setters are private, but XmlSerializer can still fill these lists on load, because for
      /// collection properties it adds items to the instance the constructor created.
      /// </summary>
      public Collection<string> TitleStrings { get; private set; }
      public Collection<string> ArtistStrings { get; private set; }
      public Collection<string> TempoStrings { get; private set; }
      public Collection<string> KeyStrings { get; private set; }
      public Collection<string> CompressionStrings { get; private set; }
      public Collection<string> OriginalArtistStrings { get; private set; }
      public Collection<string> ArrangementsStrings { get; private set; }
      public Collection<string> ProductionStrings { get; private set; }
      public Collection<string> ParticipantsStrings { get; private set; }
      public Collection<string> AssigneesStrings { get; private set; }
      public Collection<string> ExtraInfosStrings { get; private set; }
      public Collection<string> ISRCStrings { get; private set; }

        /// <summary>
        /// Every list is created here, and XmlSerializer also calls this constructor when it loads,
        /// so no list is ever null and callers can call Contains and Add directly.
        /// </summary>
        public AutoCompletion()
        {
            TitleStrings = new Collection<string>();
            ArtistStrings = new Collection<string>();
            TempoStrings = new Collection<string>();
            KeyStrings = new Collection<string>();
            CompressionStrings = new Collection<string>();
            OriginalArtistStrings = new Collection<string>();
            ArrangementsStrings = new Collection<string>();
            ProductionStrings = new Collection<string>();
            ParticipantsStrings = new Collection<string>();
            AssigneesStrings = new Collection<string>();
            ExtraInfosStrings = new Collection<string>();
            ISRCStrings = new Collection<string>();
        }
    }
}
