/*
 * Wraps a sound list for WPF data binding and adds an edit session with save and rollback, a total
 * duration, and the length left under a fixed limit. Two shared instances wrap the core's game-set
 * and game-base lists. edit() subscribes to each sound's change events and records the files the
 * sounds use. createNew and removeSound change the list and keep numbering contiguous. save()
 * unsubscribes, deletes files no sound still uses and persists the list through
 * ConfigurationSettings, while rollback() reloads it from there. Changes to any duration or to the
 * list's membership raise notifications for CommonDuration and AvailableLength.
 */
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Sounds;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

using System.Runtime.CompilerServices;
using System.Windows;

namespace GALMEZO
{
    public class SoundListWrapper : INotifyPropertyChanged
    {


        #region Статические свойства

        /// <summary>
        /// Created once when the type initializes, so every page shares these two wrappers and
        /// their editing state.
        /// </summary>
        public static SoundListWrapper SoundsForGameSet { get; private set;} = new SoundListWrapper(Core.Core.Instance.SoundListForGameSet);
        public static SoundListWrapper SoundsForGameBase { get; private set; } = new SoundListWrapper(Core.Core.Instance.SoundListForGameBase);

        #endregion

        #region Свойства для привязки данных

        public Core.Sounds.SoundList SoundList { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private bool isEditing = false;
        /// <summary>
        /// The setter raises the notification so bound views see the session open or close.
        /// </summary>
        public bool IsEditing
        {
            get
            {
                return isEditing;
            }
            protected set
            {
                isEditing = value;
                this.NotifyPropertyChanged(PropertyChanged, "IsEditing");
            }
        }

        /// <summary>
        /// Sums the durations and rounds up to a whole number; durations 10.2 and 5.5 give 15.7,
        /// reported as 16.
        /// </summary>
        public int CommonDuration
        {
            get
            {
                return (int)Math.Ceiling(SoundList.Sum(s => s.Duration));
            }
        }


        /// <summary>
        /// Length left under the fixed 146; with CommonDuration 16 it is 130, and it goes negative
        /// once the total passes 146.
        /// </summary>
        public int AvailableLength { get { return (146 - CommonDuration); } }

        #endregion

        /// <summary>
        /// Files the sounds used when edit() began; save() deletes those that no sound still points
        /// to.
        /// </summary>
        private List<FileInfo> filesBeforeEditing = new List<FileInfo>();

        protected SoundListWrapper(Core.Sounds.SoundList soundList)
        { 
            SoundList = soundList; 
        }

        #region Методы редактирования

        /// <summary>
        /// Returns at once if a session is already open, so handlers are not subscribed twice and
        /// files are not recorded twice.
        /// </summary>
        public void edit()
        {
            try
            {
                if (IsEditing) return;
                else
                {
                    IsEditing = true;
                    foreach (var s in SoundList)
                    {
                        s.PropertyChanged +=  Sound_PropertyChanged;
                        this.filesBeforeEditing.Add(s.FileInfo);
                    }
                }
            }
            catch
            {
                xLog.LogMethod(this); throw;
            }
        }

        /// <summary>
        /// Discards the recorded files and reloads the list from ConfigurationSettings, then
        /// refreshes the derived totals.
        /// </summary>
        public void rollback()
        {
            try
            {
                this.IsEditing = false;
                filesBeforeEditing.Clear();
                ConfigurationSettings.Load(SoundList);
                this.NotifyPropertyChanged(PropertyChanged, new string[] { "CommonDuration", "AvailableLength" });
            }
            catch 
            {
                xLog.LogMethod(this); throw;
            }
        }

        /// <summary>
        /// Every file still held by a sound is taken out of the recorded set. Whatever remains,
        /// such as replaced files or files of removed sounds, is deleted from disk before the list
        /// is saved.
        /// </summary>
        public void save()
        {
            try
            {
                this.IsEditing = false;
                foreach (var s in SoundList)
                {
                    s.PropertyChanged -= Sound_PropertyChanged;
                    var fileInfo = s.FileInfo;
                    if (filesBeforeEditing.Contains(fileInfo))
                        filesBeforeEditing.Remove(fileInfo);
                }
                // Null entries are skipped, since a sound with no file adds null to the recorded
                // set.
                filesBeforeEditing.ForEach((f) =>
                {
                    if (f != null)
                        f.Delete();
                });
                filesBeforeEditing.Clear();
                ConfigurationSettings.Save(SoundList);
            }
            catch
            {
                xLog.LogMethod(this); throw;
            }

        }

        #endregion

        #region Методы добавления и удаления фраз

        public Sound createNew()
        {
            try
            {
                // At 60 sounds no new one is made, and the last sound is returned so the caller
                // still gets something to select.
                if (SoundList.Count == 60)
                {
                    return SoundList.Last();
                }
                Sound newSound = new Sound();
                // Numbers are 1-based and contiguous, so the new sound takes Count + 1, for
                // example 4 when three exist.
                newSound.Number = SoundList.Count + 1;
                newSound.PropertyChanged += Sound_PropertyChanged;
                SoundList.Add(newSound);
                this.NotifyPropertyChanged(PropertyChanged, new string[] { "CommonDuration", "AvailableLength" });
                return newSound;
            }
            catch
            {
                xLog.LogMethod(this); throw;
            }
        }

        /// <summary>
        /// A null sound only triggers the notification. Otherwise the sound is detached and
        /// removed, and each later sound's Number drops by one: removing number 2 of 4 turns 3 and
        /// 4 into 2 and 3.
        /// </summary>
        public void removeSound(Sound sound)
        {
            try
            {
                if (sound != null)
                {
                    sound.PropertyChanged -= Sound_PropertyChanged;
                    var index = SoundList.IndexOf(sound);
                    SoundList.RemoveAt(index);
                    for (; index < SoundList.Count; index++)
                        SoundList[index].Number -= 1;
                }
                this.NotifyPropertyChanged(PropertyChanged, new string[] { "CommonDuration", "AvailableLength" });
            }
            catch
            {
                xLog.LogMethod(this); throw;
            }
        }

        /// <summary>
        /// Only Duration changes affect the totals, so other property changes are ignored.
        /// </summary>
        private void Sound_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName.Equals("Duration"))
                {
                    this.NotifyPropertyChanged(PropertyChanged, new string[] { "CommonDuration", "AvailableLength" });
                }
            }
            catch
            {
                xLog.LogMethod(this); throw;
            }

        }

        #endregion
    }
}
