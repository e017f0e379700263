/*
 * A templated control that shows a quality value by switching among six visual states in the
 * "ValueStates" group. Setting Quality, or applying a new template, recomputes the state through
 * updateVisualState. AlertBrush is only stored here for the template to use.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GALMEZO.Views.Controls
{
    [TemplateVisualState(Name = "Zero", GroupName = "ValueStates")]
    [TemplateVisualState(Name = "Range0_20", GroupName = "ValueStates")]
    [TemplateVisualState(Name = "Range20_40", GroupName = "ValueStates")]
    [TemplateVisualState(Name = "Range40_60", GroupName = "ValueStates")]
    [TemplateVisualState(Name = "Range60_80", GroupName = "ValueStates")]
    [TemplateVisualState(Name = "Range80_100", GroupName = "ValueStates")]
    public class DeviceSignalQuality : Control
    {
        public static readonly DependencyProperty QualityProperty =
            DependencyProperty.Register("Quality", typeof(double), typeof(DeviceSignalQuality),
                                        new PropertyMetadata((double)0));

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Galmezo")]
        [System.ComponentModel.DisplayName("Quality")]
        public double Quality
        {
            get
            {
                return (double)GetValue(QualityProperty);
            }
            set
            {
                SetValue(QualityProperty, value);
            }
        }

        public static readonly DependencyProperty AlertBrushProperty =
            DependencyProperty.Register("AlertBrush", typeof(Brush), typeof(DeviceSignalQuality),
                                        new PropertyMetadata(Brushes.DarkRed));

        [System.ComponentModel.Category("Galmezo")]
        [System.ComponentModel.DisplayName("Alert Brush")]
        public Brush AlertBrush
        {
            get
            {
                return (Brush)GetValue(AlertBrushProperty);
            }
            set
            {
                SetValue(AlertBrushProperty, value);
            }
        }

        /// <summary>
        /// Only changes to Quality trigger a state update. Other property changes pass through to
        /// the base class untouched.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == QualityProperty)
            {
                updateVisualState();
            }
        }

        /// <summary>
        /// Re-applies the state once the template exists, because a state set before the template
        /// was loaded had no visual elements to act on.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            updateVisualState();
        }

        /// <summary>
        /// Uses strict greater-than tests from the top band down. For example, 80 gives Range60_80,
        /// 80.1 gives Range80_100, and 20 gives Range20_40 only if above 20, otherwise Range0_20.
        /// Zero, negative values and NaN fail every test and stay "Zero". Values above 100 still
        /// map to Range80_100.
        /// </summary>
        private void updateVisualState()
        {
            var qvalue = Quality;
            var state = "Zero";
            if (qvalue > 80) state = "Range80_100";
            else if (qvalue > 60) state = "Range60_80";
            else if (qvalue > 40) state = "Range40_60";
            else if (qvalue > 20) state = "Range20_40";
            else if (qvalue > 0) state = "Range0_20";

            VisualStateManager.GoToState(this, state, true);
        }
    }
}
