namespace WmpCreator
{
    using System;
    using System.IO;
    using System.Windows;

    /// <summary>
    /// Application start
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Both folders end with the directory separator, since callers append file names to them.
        /// </summary>
        public static readonly string AppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WmpCreator") + Path.DirectorySeparatorChar;
        public static readonly string AppDataTempFolder = AppDataFolder + "Temp" + Path.DirectorySeparatorChar;

        protected override void OnStartup(StartupEventArgs e)
        {
            // The auto-completion suggestions are saved into this folder, which the helper does not create.
            Directory.CreateDirectory(AppDataFolder);
            base.OnStartup(e);
        }
    }
}
