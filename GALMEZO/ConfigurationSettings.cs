/*
 * Keeps the application's files on disk in step with its in-memory game data: scripts, playlists
 * and sound lists are written as XML under a shared data folder and read back into
 * Core.Core.Instance and Playlist.AllPlayLists. A private dictionary maps each loaded Script to
 * its file path, so saving, reloading, removing and lookup by file name all go through that one
 * map. The restore and setup methods copy embedded resources for a locale into the data folders
 * and then reload playlists and scripts from disk. SetupSounds runs these restore steps in a fixed
 * order: playlists, images, export images, then the game-set and game-base sound lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GALMEZO.Core;
using GALMEZO.Core.Scripts;
using System.IO;
using System.Threading.Tasks;
using BaseExtentionLibrary.Extentions;
using System.Reflection;
using System.Collections.Immutable;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Threading;
using NAudio.Wave;
using GALMEZO.Core.Sounds;
using GALMEZO.Database;
using GALMEZO.Views.Dialogs;
using SoundLibrary;

namespace GALMEZO
{
    public static class ConfigurationSettings
    {
        #region DefaultScripts
        /// <summary>
        /// The bool marks a script as popular; the keys are the file names of the built-in scripts.
        /// </summary>
        private static Dictionary<string, bool> defaultScriptsByPopular = new Dictionary<string, bool>();

        private static ImmutableArray<string> defaultScripts;

        public static ImmutableArray<string> DefaultScripts
        {
            get { return defaultScripts; }
            private set { defaultScripts = value; }
        }

        public static Dictionary<string, bool> DefaultScriptsByPopular
        {
            get { return defaultScriptsByPopular; }
            private set { defaultScriptsByPopular = value; }
        }


        /// <summary>
        /// Fills the popularity table with 25 script file names, six of them marked true, then
        /// copies the keys into DefaultScripts so both views list the same names.
        /// </summary>
        static ConfigurationSettings()
        {
            defaultScriptsByPopular["BaseCapture.script"] = true;
            defaultScriptsByPopular["BasicFlagCapture.script"] = false;
            defaultScriptsByPopular["BestOfTheBest.script"] = true;
            defaultScriptsByPopular["BombPlanting.script"] = false;
            defaultScriptsByPopular["Chaos.script"] = true;
            defaultScriptsByPopular["Confrontation.script"] = true;
            defaultScriptsByPopular["ControlPoints.script"] = true;
            defaultScriptsByPopular["EnergyBattle.script"] = false;
            defaultScriptsByPopular["Extermination.script"] = false;
            defaultScriptsByPopular["Feeder.script"] = false;
            defaultScriptsByPopular["Firefight.script"] = false;
            defaultScriptsByPopular["FlagCapture.script"] = false;
            defaultScriptsByPopular["Football.script"] = false;
            defaultScriptsByPopular["Invincible.script"] = false;
            defaultScriptsByPopular["LastHero.script"] = false;
            defaultScriptsByPopular["LonelyZombie.script"] = false;
            defaultScriptsByPopular["OneShot.script"] = false;
            defaultScriptsByPopular["Radiation.script"] = false;
            defaultScriptsByPopular["RatingBattle.script"] = false;
            defaultScriptsByPopular["Spartans.script"] = false;
            defaultScriptsByPopular["Tag.script"] = true;
            defaultScriptsByPopular["ZombieApocalypse.script"] = false;
            defaultScriptsByPopular["AULConnection.script"] = false;
            defaultScriptsByPopular["EnergizerConnection.script"] = false;
            defaultScriptsByPopular["TurelConnection.script"] = false;

       

            defaultScripts = defaultScriptsByPopular.Select(s => s.Key).ToImmutableArray();
        }
        #endregion

        #region Folders
        /// <summary>
        /// Built by string concatenation with a trailing backslash, because generateTmpFileName
        /// appends the file name directly rather than through Path.Combine.
        /// </summary>
        public static string TmpDirectory = System.IO.Path.GetTempPath() + "RENVILIX\\ARENA\\";
        /// <summary>
        /// Root under the machine-wide application data folder; the script, playlist, sound, doc,
        /// image and temp folders below are all derived from it.
        /// </summary>
        public static string ApplicationDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"RENVILIX\ARENA");
        public static string BackupDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"RENVILIX\BACKUP");
        public static string ScriptsFolder = Path.Combine(ApplicationDataFolder, "Scripts");
        public static string PlaylistsFolder = Path.Combine(ApplicationDataFolder, "Playlists");
        public static string SoundsFolder = Path.Combine(ApplicationDataFolder, "Sounds");
        public static string DocsFolder = Path.Combine(ApplicationDataFolder, "Docs");
        public static string ImagesFolder = Path.Combine(ApplicationDataFolder, "Images");
        public static string ExportImagesFolder = Path.Combine(ImagesFolder, "Export");
        /// <summary>
        /// Sound list files sit inside SoundsFolder, next to the audio files they name, so Load can
        /// resolve each stored FileName against that same folder.
        /// </summary>
        public static string SoundsForGameSetFile = Path.Combine(SoundsFolder, "GameSet.sounds");
        public static string SoundsForGameBaseFile = Path.Combine(SoundsFolder, "GameBase.sounds");
        public static string LogsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"RENVILIX\LOGS");
        public static string TempFolder = Path.Combine(ApplicationDataFolder, "Temp");
        #endregion
        #region Scripts
        /// <summary>
        /// Maps each loaded or saved Script to the file it came from or was written to; every
        /// script method below reads or updates this map.
        /// </summary>
        private static Dictionary<Script, string> scripts { get; set; } = new Dictionary<Script, string>();

        public static ImmutableArray<Script> LoadScripts()
        {
            return LoadScriptsWithFilePaths().Keys.ToImmutableArray();
        }

        /// <summary>
        /// Parses every .script file in ScriptsFolder through LoadScript, which adds each one to
        /// the shared map, and returns that whole map rather than only the newly read entries.
        /// </summary>
        public static Dictionary<Script, string> LoadScriptsWithFilePaths()
        {

           
            foreach (var file in Directory.GetFiles(ScriptsFolder, "*.script"))
            {
                LoadScript(file);
            }
           
            return scripts;
        }

        /// <summary>
        /// Parses one script file with external resolution turned off, lets Script.Read fill the
        /// object from the root element, and records the path; the map takes the new instance as
        /// its key.
        /// </summary>
        public static Script LoadScript(string filePath)
        {
            var script = new Script();

            var doc = new XmlDocument();
            doc.XmlResolver = null;

            doc.Load(filePath);

            script.Read(doc.DocumentElement, filePath);

            scripts.Add(script, filePath);

            return script;
        }

        /// <summary>
        /// A script that is not in the map is handed back unchanged. Otherwise the file is re-read
        /// first, which registers the new instance, and only then is the old entry dropped and Core
        /// told to swap the old object for the new one.
        /// </summary>
        public static Script ReloadScript(this Script oldScript)
        {
            if (!scripts.ContainsKey(oldScript))
                return oldScript;
            var script = LoadScript(scripts[oldScript]);
            scripts.Remove(oldScript);
            Core.Core.Instance.replaceScript(oldScript, script);
            return script;
        }

        /// <summary>
        /// An unregistered script gets a fresh GUID-named file in ScriptsFolder and is registered
        /// before writing, so later saves overwrite that same file. The whole file is rebuilt each
        /// time from a root "Script" element filled by Script.Write.
        /// </summary>
        public static string SaveScript(this Script script, string ext = "")
        {
            string newFilePath = scripts.ContainsKey(script) ? scripts[script] : Path.Combine(ScriptsFolder, $@"{Guid.NewGuid().ToString()}.script");
            if (!scripts.ContainsKey(script))
                scripts.Add(script, newFilePath);

            var xmlDoc = new XmlDocument();

            var rootNode = xmlDoc.CreateElement("Script");
            xmlDoc.AppendChild(rootNode);

            script.Write(rootNode);

            xmlDoc.Save(newFilePath);

            return newFilePath;
        }

        /// <summary>
        /// Only a registered script is touched: its file is deleted if still present, then it is
        /// removed from Core and from the map. An unknown script is ignored.
        /// </summary>
        public static void RemoveScript(this Script script)
        {
            if (scripts.ContainsKey(script))
            {
                var file = new FileInfo(scripts[script]);
                if (file.Exists)
                    file.Delete();
                Core.Core.Instance.removeScripts(new Script[] { script });
                scripts.Remove(script);
            }
        }

        /// <summary>
        /// Matches the stored path string exactly, as produced by Directory.GetFiles or SaveScript,
        /// and returns null when no script has that path.
        /// </summary>
        public static Script ScriptByFileName(string file)
        {
            if (!scripts.Any(p => p.Value == file))
                return null;
            return scripts.First(p => p.Value == file).Key;
        }
        #endregion
        #region Playlists

        /// <summary>
        /// Writes the playlist as XML to PlaylistsFolder\{FolderName}.playlist with the name,
        /// folder name and one Sound element per entry; LoadPlaylists reads the same attributes
        /// back. The matching subfolder is created if missing, so audio files can be placed beside
        /// the playlist file.
        /// </summary>
        public static void Save(this Playlist playlist)
        {
            var xmlDoc = new XmlDocument();

            var rootNode = xmlDoc.CreateElement("Playlist");
            xmlDoc.AppendChild(rootNode);
            rootNode.SetAttribute("Name", playlist.Name);
            rootNode.SetAttribute("FolderName", playlist.FolderName);

            var soundsNode = xmlDoc.CreateElement("Sounds");
            rootNode.AppendChild(soundsNode);
            foreach (var sound in playlist)
            {
                var soundNode = xmlDoc.CreateElement("Sound");
                soundNode.SetAttribute("Name", sound.Name);
                soundNode.SetAttribute("FileName", sound.FileName);
                soundsNode.AppendChild(soundNode);
            }

            string playlistApplicationDataFolder = Path.Combine(PlaylistsFolder, playlist.FolderName);
            if (!Directory.Exists(playlistApplicationDataFolder))
                Directory.CreateDirectory(playlistApplicationDataFolder);

            xmlDoc.Save(Path.Combine(PlaylistsFolder, $@"{ playlist.FolderName }.playlist"));

        }


        /// <summary>
        /// Deletes only the .playlist file; the playlist's subfolder and its audio files stay on
        /// disk.
        /// </summary>
        public static void Remove(this Playlist playlist)
        {
            string file = Path.Combine(PlaylistsFolder, $@"{ playlist.FolderName }.playlist");

            if (File.Exists(file))
                File.Delete(file);
           
        }

        #endregion

        #region Sounds

        public static WaveChannel32 waveChannel32 = null;
        /// <summary>
        /// Each of the two sound lists is loaded from its file. When the game-set file is missing,
        /// ten default event sounds are built from bundled resources and saved at once, so the next
        /// start finds the file. A missing game-base file is saved empty for the same reason.
        /// </summary>
        public static void LoadSoundLists()
        {
            SoundList soundList = Core.Core.Instance.SoundListForGameSet;
            if (!Load(soundList))
            {
                // Each entry takes both its converted audio file and its display name from the
                // same ResourceSounds index, and several events share one resource, for example
                // index 4 serves the game finish, player death and round finish sounds.
                soundList.Add(new Sound { TypeOfEvent = Sound.EventType.NoRadioSignal, Number = 1, Name = null, FileInfo = SoundsPage.ConvertSound(SelectSoundDialogPage.GetResourceSoundTmpFile(2)), UserFileName = SelectSoundDialogPage.ResourceSounds[2], });//No radio signal sound

                soundList.Add(new Sound { TypeOfEvent = Sound.EventType.StartGame, Number = 2, Name = null, FileInfo = SoundsPage.ConvertSound(SelectSoundDialogPage.GetResourceSoundTmpFile(0)), UserFileName = SelectSoundDialogPage.ResourceSounds[0], });//Start game sound 

                soundList.Add(new Sound { TypeOfEvent = Sound.EventType.FinishGame, Number = 3, Name = null, FileInfo = SoundsPage.ConvertSound(SelectSoundDialogPage.GetResourceSoundTmpFile(4)), UserFileName = SelectSoundDialogPage.ResourceSounds[4], });//Finish game sound

                soundList.Add(new Sound { TypeOfEvent = Sound.EventType.RevivalPlayer, Number = 4, Name = null, FileInfo = SoundsPage.ConvertSound(SelectSoundDialogPage.GetResourceSoundTmpFile(6)), UserFileName = SelectSoundDialogPage.ResourceSounds[6], });//Player revival sound

                soundList.Add(new Sound { TypeOfEvent = Sound.EventType.DeathPlayer, Number = 5, Name = null, FileInfo = SoundsPage.ConvertSound(SelectSoundDialogPage.GetResourceSoundTmpFile(4)), UserFileName = SelectSoundDialogPage.ResourceSounds[4], });//Player death sounds

                soundList.Add(new Sound { TypeOfEvent = Sound.EventType.Shot, Number = 6, Name = null, FileInfo = SoundsPage.ConvertSound(SelectSoundDialogPage.GetResourceSoundTmpFile(3)), UserFileName = SelectSoundDialogPage.ResourceSounds[3], });//Shot sound

                soundList.Add(new Sound { TypeOfEvent = Sound.EventType.DamagedPlayer, Number = 7, Name = null, FileInfo = SoundsPage.ConvertSound(SelectSoundDialogPage.GetResourceSoundTmpFile(5)), UserFileName = SelectSoundDialogPage.ResourceSounds[5], });//Player damage sound

                soundList.Add(new Sound { TypeOfEvent = Sound.EventType.Countdown, Number = 8, Name = null, FileInfo = SoundsPage.ConvertSound(SelectSoundDialogPage.GetResourceSoundTmpFile(1)), UserFileName = SelectSoundDialogPage.ResourceSounds[1], });//Pre-start countdown sound

                soundList.Add(new Sound { TypeOfEvent = Sound.EventType.RoundStart, Number = 9, Name = null, FileInfo = SoundsPage.ConvertSound(SelectSoundDialogPage.GetResourceSoundTmpFile(0)), UserFileName = SelectSoundDialogPage.ResourceSounds[0], });//Round start sound

                soundList.Add(new Sound { TypeOfEvent = Sound.EventType.RoundFinish, Number = 10, Name = null, FileInfo = SoundsPage.ConvertSound(SelectSoundDialogPage.GetResourceSoundTmpFile(4)), UserFileName = SelectSoundDialogPage.ResourceSounds[4], });//Round finish sound


              

                Save(soundList);
            }
            soundList = Core.Core.Instance.SoundListForGameBase;
            if (!Load(soundList))
            {
                Save(soundList);
            }
        }

        /// <summary>
        /// The target file is chosen by reference: only the exact SoundListForGameSet instance maps
        /// to GameSet.sounds, and any other list reads GameBase.sounds. The list is cleared before
        /// the existence check, so a missing file leaves it empty and returns false.
        /// </summary>
        public static bool Load(this SoundList soundList)
        {
            FileInfo srcSounds = new FileInfo((soundList == Core.Core.Instance.SoundListForGameSet) ? SoundsForGameSetFile : SoundsForGameBaseFile);
            
            soundList.Clear();
            if(!srcSounds.Exists)
            {
                return false;
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(srcSounds.FullName);
            foreach (XmlElement soundElement in xmlDoc.DocumentElement["Sounds"])
            {
                Sound sound = new Sound();
                
                // Enum.Parse and Int32.Parse throw on a missing or unknown attribute value, so one
                // bad element stops the load after the list has already been partly refilled.
                sound.TypeOfEvent = (Sound.EventType)Enum.Parse(typeof(Sound.EventType), soundElement.GetAttribute("TypeOfEvent"));

                sound.Number = Int32.Parse(soundElement.GetAttribute("Number"));
                sound.Name = soundElement.GetAttribute("Name");
                // Only the file name is stored, so the path is rebuilt under SoundsFolder; a sound
                // whose audio file is gone keeps its entry but with a null FileInfo.
                FileInfo file = new FileInfo(Path.Combine(SoundsFolder, soundElement.GetAttribute("FileName")));
                sound.FileInfo = file.Exists ? file : null;
                sound.UserFileName = soundElement.GetAttribute("UserFileName");
                soundList.Add(sound);
            }
            
            return true;
        }

        /// <summary>
        /// Mirrors Load: the same reference test picks the target file, and each sound becomes one
        /// Sound element whose FileName is just the audio file's name inside SoundsFolder.
        /// </summary>
        public static void Save(this SoundList soundList)
        {
            if (!Directory.Exists(SoundsFolder)) { Directory.CreateDirectory(SoundsFolder); }
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement rootNode = xmlDoc.CreateElement("Soundslist");
            xmlDoc.AppendChild(rootNode);

            XmlElement soundsNode = xmlDoc.CreateElement("Sounds");

            rootNode.AppendChild(soundsNode);
            foreach (var sound in soundList)
            {
                // Audio still in a .tmp file is copied into SoundsFolder under a new GUID name
                // ending in .sound, and the sound is repointed there, so the saved list never
                // names a temp file. A sound with no FileInfo skips this and is written with no
                // file name.
                if (sound.FileInfo?.Extension.Equals(".tmp") == true)
                {
                    var fileName = Path.Combine(SoundsFolder, $"{Guid.NewGuid().ToString()}.sound");
                    sound.FileInfo.CopyTo(fileName);
                    sound.FileInfo = new FileInfo(fileName);
                }
                XmlElement soundNode = xmlDoc.CreateElement("Sound");
                soundNode.SetAttribute("TypeOfEvent", sound.TypeOfEvent.ToString());
                soundNode.SetAttribute("Number", sound.Number.ToString());
                soundNode.SetAttribute("Name", sound.Name);
                soundNode.SetAttribute("FileName", sound.FileInfo?.Name);
                soundNode.SetAttribute("UserFileName", sound.UserFileName);
                soundsNode.AppendChild(soundNode);
            }
            xmlDoc.Save((soundList == Core.Core.Instance.SoundListForGameSet) ? SoundsForGameSetFile : SoundsForGameBaseFile);
        }
        #endregion
        #region Tmp

        /// <summary>
        /// Only builds a unique path and makes sure the folder exists; no file is created. The
        /// extension is given without a dot: null gives "&lt;guid&gt;.tmp", "wav" gives
        /// "&lt;guid&gt;.wav".
        /// </summary>
        public static string generateTmpFileName(string extension = null)
        {
            string tmpFileName = TmpDirectory + Guid.NewGuid().ToString() + "." + (extension == null ? "tmp" : extension);

            if (!System.IO.Directory.Exists(TmpDirectory))
            {
                System.IO.Directory.CreateDirectory(TmpDirectory);
            }

            return tmpFileName;
        }

        /// <summary>
        /// Uses the given name as is, so the same name always yields the same path in TempFolder.
        /// </summary>
        public static string generateFileName(string name)
        {
            string tmpFileName = Path.Combine(TempFolder, name);

            if (!System.IO.Directory.Exists(TempFolder))
            {
                System.IO.Directory.CreateDirectory(TempFolder);
            }

            return tmpFileName;
        }

        /// <summary>
        /// Resolves to the same path as TempFolder.
        /// </summary>
        public static string TempFolderInApplicationDataFolder = Path.Combine(ApplicationDataFolder, "Temp"); 

        public static string generateTmpFileNameInAppDataFolder(string extension = null)
        {
            string tmpFileName = Path.Combine(TempFolderInApplicationDataFolder, Guid.NewGuid().ToString() + "." + (extension == null ? "tmp" : extension));

            if (!System.IO.Directory.Exists(TempFolderInApplicationDataFolder))
            {
                System.IO.Directory.CreateDirectory(TempFolderInApplicationDataFolder);
            }

            return tmpFileName;
        }

        /// <summary>
        /// Extracts the named embedded resource into a new .tmp path in TmpDirectory and returns
        /// that path to the caller.
        /// </summary>
        public static string saveResourceToTmpFile(string resourceFile)
        {
            string filePath = generateTmpFileName();
            saveResourceToFile(resourceFile, filePath);
            return filePath;
        }
        #endregion

        #region Etc
        /// <summary>
        /// An existing folder returns true without its permissions being checked or changed. A new
        /// folder gets two rules for the built-in Users group: full control on the folder itself,
        /// then an inherit-only rule that passes full control to child files and folders. Either
        /// rule failing to apply returns false before anything is written, leaving the folder with
        /// its default permissions; both are stored by the single SetAccessControl call at the end.
        /// </summary>
        public static bool CreateApplicationDataFolderIfNotExists()
        {
            var dirPath = GALMEZO.ConfigurationSettings.ApplicationDataFolder;

            if (Directory.Exists(dirPath))
                return true;
           
            // Create new directory with full control for users
            DirectoryInfo dirInfo = Directory.CreateDirectory(dirPath);
            FileSystemRights AccessRight = FileSystemRights.FullControl;
            var sid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null);
            FileSystemAccessRule AccessRule = new FileSystemAccessRule(sid, AccessRight, InheritanceFlags.None, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);
            DirectorySecurity dSecurity = dirInfo.GetAccessControl(AccessControlSections.Access);
            bool modified = false;
            dSecurity.ModifyAccessRule(AccessControlModification.Set, AccessRule, out modified);

            if (!modified)
                return false;
            // inherit right to subdirs
            
            InheritanceFlags iFlags = InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit;
            AccessRule = new FileSystemAccessRule(sid, AccessRight, iFlags, PropagationFlags.InheritOnly, AccessControlType.Allow);
            modified = false;
            dSecurity.ModifyAccessRule(AccessControlModification.Add, AccessRule, out modified);
            if (!modified)
                return false;
            dirInfo.SetAccessControl(dSecurity);
            return true;
        }
        #endregion

        #region Restore
        /// <summary>
        /// Reads every .playlist file into a new Playlist of SoundFile entries. Adding to
        /// AllPlayLists is handed to the UI thread, as that collection is changed only there, while
        /// file parsing stays on the calling thread.
        /// </summary>
        public static void LoadPlaylists()
        {

            foreach (var file in Directory.GetFiles(PlaylistsFolder, "*.playlist"))
            {
                var playlist = new Playlist();

                var doc = new XmlDocument();
                doc.XmlResolver = null;

                doc.Load(file);
                var rootNode = doc.DocumentElement;
                playlist.Name = rootNode.GetAttribute("Name");
                playlist.FolderName = rootNode.GetAttribute("FolderName");
                foreach (XmlElement soundNode in rootNode["Sounds"])
                {
                    var sound = new SoundFile();
                    sound.Name = soundNode.GetAttribute("Name");
                    sound.FileName = soundNode.GetAttribute("FileName");
                    playlist.Add(sound);
                }
                ApplicationEx.InvokeOnUIThread(() =>
                {
                    GALMEZO.Core.Scripts.Playlist.AllPlayLists.Add(playlist);
                });
            }
        }


        /// <summary>
        /// Runs on the thread pool; every change to AllPlayLists or Core is sent to the UI thread
        /// and awaited, so each UI step finishes before the next file step. For each of the three
        /// built-in playlists the old folder, file and list entry are removed, and a fresh copy is
        /// extracted from the resources for the given locale folder.
        /// </summary>
        public static Task RestorePlaylistsAsync(string folder)
        {

            return Task.Run(async () =>
            {
              
                //Restore playlists
                string[] playlistNames = new[]
                    {
                        @"EventSound",
                        @"Background",
                        @"BackgroundMusic",
                    };

                foreach (string pName in playlistNames)
                {
                    string playlistFolder = Path.Combine(PlaylistsFolder, pName);
                    string playlistFile = Path.Combine(PlaylistsFolder, $@"{pName}.playlist");

                    // Only a playlist already in memory triggers deletion of its folder and file;
                    // leftover files with no loaded playlist are left to be overwritten by the
                    // extraction below.
                    var playlist = Core.Scripts.Playlist.AllPlayLists.FirstOrDefault(p => p.FolderName.Equals(pName));
                    if (playlist != null)
                    {
                        if (Directory.Exists(playlistFolder))
                            Directory.Delete(playlistFolder, true);

                        if (File.Exists(playlistFile))
                            File.Delete(playlistFile);
                        

                        await ApplicationEx.InvokeOnUIThreadAsync(() => Core.Scripts.Playlist.AllPlayLists.Remove(playlist));
                    }


                    //CreatePlaylistFolder
                    if (!Directory.Exists(playlistFolder))
                    {
                        Directory.CreateDirectory(playlistFolder);
                    }                    

                    if (pName != @"BackgroundMusic")
                    {//Restore playlist files
                        foreach (var fileName in Assembly.GetEntryAssembly().GetManifestResourceNames())
                        {
                            // A resource may carry its playlist name with or without a leading
                            // underscore; the underscore form is checked first. With folder "en"
                            // and pName "Background",
                            // "GALMEZO.Resources.Sounds.Playlists.en.Background.a.wav" is written
                            // as "a.wav" in the Background folder.
                            string fileNameAnim = $@"GALMEZO.Resources.Sounds.Playlists.{folder}._{pName.Replace('-', '_')}";
                            string fileNamePlayl = $@"GALMEZO.Resources.Sounds.Playlists.{folder}.{pName.Replace('-', '_')}";
                            string remAnim = $@"GALMEZO.Resources.Sounds.Playlists.{folder}._{pName.Replace('-', '_')}.";
                            string remPLayl = $@"GALMEZO.Resources.Sounds.Playlists.{folder}.{pName.Replace('-', '_')}.";
                            // .playlist resources are skipped here because the playlist file goes
                            // to PlaylistsFolder, not into the playlist's own folder, and is
                            // written after the loop.
                            if (!fileName.EndsWith(".playlist"))
                            {
                                if (fileName.StartsWith(fileNameAnim))
                                    saveResourceToFile(fileName, Path.Combine(playlistFolder, fileName.Replace(remAnim, "")));
                                else if (fileName.StartsWith(fileNamePlayl))
                                    saveResourceToFile(fileName, Path.Combine(playlistFolder, fileName.Replace(remPLayl, "")));
                            }

                        }

                        saveResourceToFile($@"GALMEZO.Resources.Sounds.Playlists.{folder}.{pName}.playlist", playlistFile);
                    }
                    else
                    {
                        // This playlist's audio does not come from the entry assembly: its
                        // playlist file is written first and then read back, so each listed
                        // FileName can be looked up in the SoundLibrary resources. Names with no
                        // matching resource are skipped.
                        saveResourceToFile($@"GALMEZO.Resources.Sounds.Playlists.{folder}.{pName}.playlist", playlistFile);

                        var doc = new XmlDocument();
                        doc.XmlResolver = null;

                        doc.Load(playlistFile);

                        foreach (XmlElement soundNode in doc.DocumentElement["Sounds"])
                        {
                            var name = soundNode.GetAttribute("Name");
                            var fileName = soundNode.GetAttribute("FileName");
                            var resObject = SoundLibrary.Properties.Resources.ResourceManager.GetObject(fileName);
                            if (resObject != null)
                                File.WriteAllBytes(Path.Combine(playlistFolder, fileName), (byte[])resObject);
                        }
                    }

                }
                // Every playlist, not only the three restored, is cleared and then reloaded from
                // disk, so memory ends up matching the files exactly.
                await ApplicationEx.InvokeOnUIThreadAsync(() => Core.Scripts.Playlist.AllPlayLists.Clear());
                //Load new lists
                LoadPlaylists();

                await ApplicationEx.InvokeOnUIThreadAsync(() =>
                {

                    // The path map is emptied before LoadScripts runs again, so each script file
                    // is registered once, under its new instance. Core's old scripts are replaced
                    // by the reloaded set and the first one, or null when there are none, is
                    // selected.
                    scripts.Clear();
                    Core.Core.Instance.removeScripts(Core.Core.Instance.scripts.ToArray());
                    Core.Core.Instance.addScripts(LoadScripts().ToArray());
                    Core.Core.Instance.selectedScript = Core.Core.Instance.scripts.FirstOrDefault();
                });

            });
        }

        /// <summary>
        /// Empties the list through its wrapper and saves that empty state before copying any
        /// files. Then every embedded resource whose name starts with the prefix is written into
        /// SoundsFolder with the prefix removed, and the wrapper is opened for edit and rolled
        /// back.
        /// </summary>
        static async Task RestoreSoundList(string folder, SoundListWrapper soundList)
        {
            soundList.edit();
            while (soundList.SoundList.Count > 0)
            {
                soundList.removeSound(soundList.SoundList.First());
            }
            soundList.save();

            await Task.Run(() =>
            {
                foreach (var fileName in Assembly.GetEntryAssembly().GetManifestResourceNames())
                {
                    if (fileName.StartsWith(folder))
                    {
                        saveResourceToFile(fileName, Path.Combine(SoundsFolder, fileName.Replace(folder, "")));
                    }
                }
            });

            soundList.edit();
            soundList.rollback();

        }

        /// <summary>
        /// The trailing dot in the prefix makes the extracted names plain file names; after the
        /// audio files are extracted, the locale's GameSet.sounds resource is written to the list
        /// file.
        /// </summary>
        public static async Task RestoreGamesetsSoundList(string folder)
        {
            await RestoreSoundList($@"GALMEZO.Resources.Sounds.Gamesets.{folder}.", SoundListWrapper.SoundsForGameSet);

            await Task.Run(() =>
            {
                saveResourceToFile($@"GALMEZO.Resources.Sounds.Gamesets.{folder}.GameSet.sounds", SoundsForGameSetFile);
            });

        }

        /// <summary>
        /// Same sequence as the game-set restore, using the game-base resources and
        /// GameBase.sounds.
        /// </summary>
        public static async Task RestoreGamebasesSoundList(string folder)
        {
            await RestoreSoundList($@"GALMEZO.Resources.Sounds.Gamebases.{folder}.", SoundListWrapper.SoundsForGameBase);

            await Task.Run(() =>
            {
                saveResourceToFile($@"GALMEZO.Resources.Sounds.Gamebases.{folder}.GameBase.sounds", SoundsForGameBaseFile);
            });


        }
        #endregion
        #region Utils
        /// <summary>
        /// Copies every embedded image into one of four subfolders of ImagesFolder. The first key
        /// found in the resource name picks the folder:
        /// "GALMEZO.Resources.Images.Visuals.Logo.a.png" becomes "Visuals.Logo.a.png", and
        /// replacing "Visuals.Logo." gives ImagesFolder\Visuals\Logo\a.png. A resource that matches
        /// no key is not written.
        /// </summary>
        public static Task RestoreImageDirectiory()
        {
            return Task.Run(() =>
            {
                var assembly = Assembly.GetEntryAssembly();

                var folders = new Dictionary<string, string>(){
                        {@"Print.Logo.", Path.Combine(ImagesFolder, @"Print\Logo\")},
                        {@"Print.Running_title.", Path.Combine(ImagesFolder, @"Print\Running title\")},
                        {@"Visuals.Background.", Path.Combine(ImagesFolder, @"Visuals\Background\")},
                        {@"Visuals.Logo.", Path.Combine(ImagesFolder, @"Visuals\Logo\")},
                    };

                var resources = assembly.GetManifestResourceNames().Where(x => x.Contains(@"GALMEZO.Resources.Images.")).ToArray();
                foreach (string resName in resources)
                {
                    string resFileName = resName.Replace(@"GALMEZO.Resources.Images.", "");
                    foreach (var folder in folders)
                    {
                        // Target folders are created inside the matching loop, so the folders
                        // checked before a match, including the matching one, exist before any
                        // write.
                        if (!Directory.Exists(folder.Value))
                            Directory.CreateDirectory(folder.Value);

                        if (resFileName.Contains(folder.Key))
                        {
                            resFileName = resFileName.Replace(folder.Key, folder.Value);
                            saveResourceToFile(resName, resFileName);
                            break;
                        }
                    }
                }
                

            });
        }

        /// <summary>
        /// Writes the two bitmaps stored under "stat" and "_stat" as PNG files of the same names in
        /// ExportImagesFolder, replacing any existing copies.
        /// </summary>
        public static Task RestoreExportImageDirectiory()
        {
            return Task.Run(() =>
            {
                string imageName = @"stat";
                string filename = Path.Combine(ExportImagesFolder, imageName) + @".png";
                ((System.Drawing.Bitmap)DocLibrary.Properties.Resources.ResourceManager.GetObject(imageName)).Save(filename);

                imageName = @"_stat";
                filename = Path.Combine(ExportImagesFolder, imageName) + @".png";
                ((System.Drawing.Bitmap)DocLibrary.Properties.Resources.ResourceManager.GetObject(imageName)).Save(filename);
            });
        }

        /// <summary>
        /// Any culture name containing "ru" maps to "ru"; for example "ru-RU" gives "ru" and
        /// "en-US" gives "en". Every other culture falls back to "en".
        /// </summary>
        public static string Locale()
        {
            return System.Globalization.CultureInfo.CurrentCulture.ToString().ToLower().Contains(@"ru") ? @"ru" : @"en";
        }

        /// <summary>
        /// Reads the whole resource stream into one buffer sized to its length and writes it out,
        /// replacing an existing file. A name the entry assembly does not contain returns a null
        /// stream, so the call fails before any file is written.
        /// </summary>
        public static void saveResourceToFile(string resourceFile, string filePath)
        {
            using (System.IO.Stream resource = Assembly.GetEntryAssembly().GetManifestResourceStream(resourceFile))
            {
                byte[] buffer = new byte[resource.Length];
                resource.Read(buffer, 0, buffer.Length);
                File.WriteAllBytes(filePath, buffer);
            }
        }
        #endregion
        #region SetupOrUpdate
        /// <summary>
        /// An empty locale means the current culture's "ru" or "en". Each restore step is awaited
        /// before the next, so playlists and scripts are reloaded before images and sound lists are
        /// restored. Exceptions are rethrown unchanged; as an async void method, that raises them
        /// on the caller's synchronization context rather than through a returned Task.
        /// </summary>
        public static async void SetupSounds(string locale = "")
        {
            locale = locale == "" ? Locale() : locale;

            try
            {
                await RestorePlaylistsAsync(locale);

                await RestoreImageDirectiory();

                await RestoreExportImageDirectiory();

                await RestoreGamesetsSoundList(locale);

                await RestoreGamebasesSoundList(locale);
            }
            catch { throw; }
        }

        /// <summary>
        /// Renames every stored game set in one transaction, reading the name for the chosen
        /// culture from resource keys formed from the id plus one, padded to two digits: id 0 uses
        /// "gamesetName01" and id 9 uses "gamesetName10".
        /// </summary>
        public static async void UpdateNames(string locale = "")
        {
            locale = locale == "" ? Locale() : locale;

            var ci = new System.Globalization.CultureInfo(locale);
            try
            {
                await DatabaseContext.BeginTransactionAndSaveAsync(db =>
                {
                    foreach (var gameset in db.Gamesets)
                    {
                        string key = $@"gamesetName{gameset.GamesetId + 1:D2}";
                        string gamesetName = Properties.Resources.ResourceManager.GetString(key, ci);
                        gameset.DefaultName = gamesetName;
                    }
                });
            }
            catch { throw; }
        }
        #endregion




    }
}
