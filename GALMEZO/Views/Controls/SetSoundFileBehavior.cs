/*
 * Attached to a button, this copies the bound SoundFile into the bound ParameterSoundFile's
 * paramValue each time the button is clicked. Both are dependency properties defaulting to null,
 * so they can be set by binding. The click handler is hooked when the behavior attaches and
 * removed when it detaches, so writes happen only while the behavior is attached.
 */
using GALMEZO.Core.Scripts;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace GALMEZO.Views.Controls
{
    public class SetSoundFileBehavior : Behavior<ButtonBase>
    {
        [System.ComponentModel.Category("Galmezo")]
        [System.ComponentModel.DisplayName(nameof(SoundFile))]
        public SoundFile SoundFile
        {
            get { return (SoundFile)GetValue(SoundFileProperty); }
            set { SetValue(SoundFileProperty, value); }
        }
        [System.ComponentModel.Category("Galmezo")]
        [System.ComponentModel.DisplayName(nameof(ParameterSoundFile))]
        public ParameterSoundFile ParameterSoundFile
        {
            get { return (ParameterSoundFile)GetValue(ParameterSoundFileProperty); }
            set { SetValue(ParameterSoundFileProperty, value); }
        }

        #region Overrides

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Click += OnClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Removing the handler stops clicks on a button this behavior no longer belongs to
            // from writing into ParameterSoundFile, and drops the button's reference to this
            // behavior.
            AssociatedObject.Click -= OnClick;
        }

        #endregion

        private void OnClick(object sender, RoutedEventArgs e)
        {
            // With no target parameter the click does nothing. A null SoundFile is still copied,
            // which sets paramValue to null.
            if (ParameterSoundFile != null) {
                ParameterSoundFile.paramValue = SoundFile;
            }
        }

        #region DependencyProperties

        public static readonly DependencyProperty SoundFileProperty =
            DependencyProperty.Register("SoundFile", typeof(SoundFile), typeof(SetSoundFileBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty ParameterSoundFileProperty =
            DependencyProperty.Register("ParameterSoundFile", typeof(ParameterSoundFile), typeof(SetSoundFileBehavior), new PropertyMetadata(null));

        #endregion
    }
}
