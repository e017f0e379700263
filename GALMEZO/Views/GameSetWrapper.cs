namespace GALMEZO.Views
{
    using BaseExtentionLibrary.Extentions;
    using GALMEZO.Core.Devices;
    using System.ComponentModel;

    /// <summary>
    /// One line of the info screen: the game set it shows now.
    /// </summary>
    public class GameSetWrapper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public GameSet GameSet { get; private set; }

        public bool RunAnimation { get; private set; }

        /// <summary>
        /// Both properties are notified in one call, so the view sees the new set and the animation
        /// flag together. A null game set clears the line.
        /// </summary>
        public void showGameSet(GameSet gameSet, bool runAnimation)
        {
            GameSet = gameSet;
            RunAnimation = runAnimation;
            this.NotifyPropertyChanged(PropertyChanged, nameof(GameSet), nameof(RunAnimation));
        }
    }
}
