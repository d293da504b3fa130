/*
 * Loads, updates and writes an AutoCompletion store that is kept as XML in the application data
 * folder, and can also read or export the store as an outside file. GetAutoCompletion returns an
 * empty store when the folder or file does not exist. SaveAutoCompletion merges one song's field
 * values into the lists and then writes the file. ExportFile writes the current store before it
 * copies the file, so the exported copy matches memory.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using MultitrackPlayer.Model;
using WmpCreator.Model;

namespace WmpCreator.Helpers
{
    public class AutoCompletionHelper
    {
        #region Private fields
        /// <summary>
        /// The path is built by plain string concatenation, so App.AppDataFolder must end with a
        /// path separator for the file to land inside that folder.
        /// </summary>
        string filePath;
        string autoCompletionFileName = "autoCompletionConfig.xml";
        #endregion
        #region Constructors
        public AutoCompletionHelper()
        {
            filePath = App.AppDataFolder + autoCompletionFileName;
        }
        #endregion
        #region Public Methods
        public AutoCompletion GetAutoCompletion()
        {
            AutoCompletion autocompletion=null;
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(AutoCompletion));
            // A missing folder or file is not an error. The caller gets a fresh store with every
            // list empty, and nothing is written to disk until SaveFile runs.
            if (!Directory.Exists(App.AppDataFolder) || !File.Exists(filePath))
            {
               autocompletion=new AutoCompletion();
            }
            else
            {
                StreamReader reader = new StreamReader(filePath);
                // XmlSerializer throws InvalidOperationException on malformed XML, and that
                // exception reaches the caller.
                autocompletion = (AutoCompletion)xmlSerializer.Deserialize(reader);
                reader.Close();
            }
            return autocompletion;
        }
        public AutoCompletion GetAutoCompletionFromExternalFile(string fileName)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(AutoCompletion));
            AutoCompletion autocompletion;
            // The using block closes the chosen file even when deserialization throws.
            using (StreamReader reader = new StreamReader(fileName))
            {
                autocompletion = (AutoCompletion)xmlSerializer.Deserialize(reader);
            }

            return autocompletion;
        }
        public void SaveAutoCompletion(Song song, AutoCompletion autocompletion)
        {
            // Each field value is added only if that exact string is not already in its list, so
            // saving the same song again leaves the lists unchanged. The check is case-sensitive,
            // so "Rock" and "rock" end up as two entries.
            if (!autocompletion.ArrangementsStrings.Contains(song.Arrangements))
            {
                autocompletion.ArrangementsStrings.Add(song.Arrangements);
            }
            if (!autocompletion.ArtistStrings.Contains(song.Artist))
            {
                autocompletion.ArtistStrings.Add(song.Artist);
            }
            if (!autocompletion.AssigneesStrings.Contains(song.Assignees))
            {
                autocompletion.AssigneesStrings.Add(song.Assignees);
            }
            if (!autocompletion.CompressionStrings.Contains(song.Compression))
            {
                autocompletion.CompressionStrings.Add(song.Compression);
            }
            if (!autocompletion.ExtraInfosStrings.Contains(song.ExtraInfos))
            {
                autocompletion.ExtraInfosStrings.Add(song.ExtraInfos);
            }
            if (!autocompletion.KeyStrings.Contains(song.Key))
            {
                autocompletion.KeyStrings.Add(song.Key);
            }
            if (!autocompletion.OriginalArtistStrings.Contains(song.OriginalArtist))
            {
                autocompletion.OriginalArtistStrings.Add(song.OriginalArtist);
            }
            if (!autocompletion.ParticipantsStrings.Contains(song.Participants))
            {
                autocompletion.ParticipantsStrings.Add(song.Participants);
            }
            if (!autocompletion.ProductionStrings.Contains(song.Production))
            {
                autocompletion.ProductionStrings.Add(song.Production);
            }
            if (!autocompletion.TempoStrings.Contains(song.Tempo))
            {
                autocompletion.TempoStrings.Add(song.Tempo);
            }
            if (!autocompletion.TitleStrings.Contains(song.Title))
            {
                autocompletion.TitleStrings.Add(song.Title);
            }

            // The whole store is rewritten on every call, even when no list changed.
            SaveFile(autocompletion);
        }
        public void SaveFile(AutoCompletion autocompletion)
        {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(AutoCompletion));
                // create File if not existing
                if (!File.Exists(filePath))
                {
                    // File.Create returns an open stream, and it is closed at once so that the
                    // StreamWriter below can open the same path.
                    File.Create(filePath).Close();
                }
                // StreamWriter truncates an existing file, so the serialized store replaces the
                // old contents instead of being appended to them.
                StreamWriter fsWriter = new StreamWriter(filePath);
                xmlSerializer.Serialize(fsWriter, autocompletion);
                fsWriter.Close();
        }
        public void ExportFile(AutoCompletion autocompletion, string fileDestination)
        {
            // Saving first means the copy holds the in-memory store rather than an older file. The
            // true argument overwrites any file already at the destination.
            SaveFile(autocompletion);
            File.Copy(filePath, fileDestination, true);
        }
        #endregion
    }
}
