/*
 * Links parameters to sound files grouped in playlists. A SoundFile is addressed as the
 * FolderName\FileName of its playlist. ParameterSoundFile stores that string and, on Read,
 * resolves it against the static Playlist.AllPlayLists. Playlist keeps its files sorted by Name
 * and sets each file's Playlist back-reference as files are added or removed; SoundFile.ToString
 * and FullPath depend on that reference.
 */
using BaseExtentionLibrary;
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace GALMEZO.Core.Scripts
{
    public class ParameterSoundFile : Parameter
    {
        /// <summary>
        /// Holds the raw text from the last Read. Write falls back to it when the lookup found no
        /// file, so an unresolved reference is saved unchanged.
        /// </summary>
        private string readValue;
        public new SoundFile paramValue
        {
            get
            {
                return (SoundFile)base.paramValue;
            }
            set
            {
                base.paramValue = value;
            }
        }
        public ParameterSoundFile(Action action, bool required = false) : base(action, required)
        {
        }

        protected override void ReadParamValue(XmlElement element)
        {
            try
            {
                readValue = element.GetAttribute("Value");
                // The text is expected as folder\file, and parts[1] throws when there is no
                // backslash. Example: Intro\horn.wav finds playlist Intro, then the file horn.wav
                // in it.
                var parts = readValue.Split('\\');
                var foundPlaylist = Playlist.AllPlayLists.FirstOrDefault((p) => p.FolderName.Equals(parts[0]));
                // If no playlist or file matches, paramValue is left null.
                paramValue = foundPlaylist == null ? null : foundPlaylist.FirstOrDefault((s) => s.FileName.Equals(parts[1]));
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override void WriteParamValue(XmlElement element)
        {
            try
            {
                element.SetAttribute("Value", paramValue?.ToString()??readValue);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        /// <summary>
        /// Always reports configured, even when the file could not be found.
        /// </summary>
        public override bool IsFullyConfigured
        {
            get
            {
                return true;
            }
        }
    }
    public class SoundFile
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public Playlist Playlist { get; set; }
        public override string ToString()
        {
            try
            {
                // Needs the Playlist back-reference set by Playlist.OnCollectionChanged; for a
                // file that is in no playlist this throws.
                return string.Format("{0}\\{1}", Playlist.FolderName,FileName);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        public string FullPath()
        {
            try
            {
                // Joins PathToPlaylists, the playlist folder and the file name.
                return System.IO.Path.Combine(Playlist.FullPath(), FileName);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
    public class Playlist : System.Collections.ObjectModel.ObservableCollection<SoundFile>
    {
        /// <summary>
        /// A static registry shared by all playlists, searched by
        /// ParameterSoundFile.ReadParamValue.
        /// </summary>
        private static System.Collections.ObjectModel.ObservableCollection<Playlist> _AllPlayLists = new System.Collections.ObjectModel.ObservableCollection<Playlist>();
        public static System.Collections.ObjectModel.ObservableCollection<Playlist> AllPlayLists
        {
            get
            {
                return _AllPlayLists;
            }
        }
        public static string PathToPlaylists { get; set; } = string.Empty;
        public string Name { get; set; }
        public string FolderName { get; set; }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                var newItems = e.NewItems;
                // Back-references are set before base raises the event, so handlers already see
                // file.Playlist. A Clear raises Reset with no OldItems, so cleared files keep
                // their reference.
                if (newItems != null) newItems.Cast<SoundFile>().ToList().ForEach((s) => s.Playlist = this);
                var oldItems = e.OldItems;
                if (oldItems != null) oldItems.Cast<SoundFile>().ToList().ForEach((s) => s.Playlist = null);
                base.OnCollectionChanged(e);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        public string FullPath()
        {
            try
            {
                return System.IO.Path.Combine(PathToPlaylists, FolderName);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        protected override void InsertItem(int index, SoundFile item)
        {
            try
            {
                // The requested index is discarded. The file goes before the first item whose Name
                // sorts after it, keeping the list ordered by Name. Example: with A and C,
                // inserting B gives index 1; a file with an equal name goes after the existing
                // ones.
                index = 0;
                foreach (var foundItem in Items)
                {
                    if (foundItem.Name.CompareTo(item.Name) > 0)
                    {
                        break;
                    }
                    index++;
                }
                base.InsertItem(index, item);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            try
            {
                base.MoveItem(oldIndex, newIndex);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        protected override void SetItem(int index, SoundFile item)
        {
            try
            {
                base.SetItem(index, item);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
}
