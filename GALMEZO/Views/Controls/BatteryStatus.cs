/*
 * A templated control that shows a battery charge level by switching its template among five
 * visual states in the ChargeLevelStates group. The state is recomputed whenever ChargeLevel
 * changes and again when a template is applied, so a template applied after the value was set
 * still starts in the matching state. AlertBrush is exposed for the template; this class does not
 * read it itself.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GALMEZO.Views.Controls
{
    [TemplateVisualState(GroupName = VSG_ChargeLevelStates, Name = VS_ChargeLevel_Below5)]
    [TemplateVisualState(GroupName = VSG_ChargeLevelStates, Name = VS_ChargeLevel_Above5)]
    [TemplateVisualState(GroupName = VSG_ChargeLevelStates, Name = VS_ChargeLevel_Above25)]
    [TemplateVisualState(GroupName = VSG_ChargeLevelStates, Name = VS_ChargeLevel_Above50)]
    [TemplateVisualState(GroupName = VSG_ChargeLevelStates, Name = VS_ChargeLevel_Above75)]
    public class BatteryStatus : Control
    {
        /// <summary>
        /// Defaults to 25, which maps to the Above5 state because the thresholds are strict.
        /// </summary>
        public static readonly DependencyProperty ChargeLevelProperty =
            DependencyProperty.Register(nameof(ChargeLevel), typeof(double), typeof(BatteryStatus), new PropertyMetadata(25d));

        public static readonly DependencyProperty AlertBrushProperty =
            DependencyProperty.Register(nameof(AlertBrush), typeof(Brush), typeof(BatteryStatus), new PropertyMetadata(Brushes.DarkRed));

        /// <summary>
        /// These names must match the visual states defined in the control template and the
        /// TemplateVisualState attributes above.
        /// </summary>
        private const string VSG_ChargeLevelStates = "ChargeLevelStates";
        private const string VS_ChargeLevel_Below5 = "Below5";
        private const string VS_ChargeLevel_Above5 = "Above5";
        private const string VS_ChargeLevel_Above25 = "Above25";
        private const string VS_ChargeLevel_Above50 = "Above50";
        private const string VS_ChargeLevel_Above75 = "Above75";

        [Bindable(true), Category("Galmezo"), DisplayName("Charge level")]
        public double ChargeLevel
        {
            get { return (double)GetValue(ChargeLevelProperty); }
            set { SetValue(ChargeLevelProperty, value); }
        }

        [Bindable(true), Category("Galmezo"), DisplayName("Alert brush")]
        public Brush AlertBrush
        {
            get { return (Brush)GetValue(AlertBrushProperty); }
            set { SetValue(AlertBrushProperty, value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ChargeLevelProperty)
            {
                updateVisualState();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            updateVisualState();
        }

        /// <summary>
        /// Picks the highest threshold the level strictly exceeds, checking from the top down:
        /// above 75, 50, 25 or 5, else Below5. A level exactly on a boundary falls to the lower
        /// state, e.g. 50 gives Above25 and 5 gives Below5. Negative values and NaN also end in
        /// Below5, since every comparison with NaN is false.
        /// </summary>
        private void updateVisualState()
        {
            double v = ChargeLevel;
            string state = VS_ChargeLevel_Below5;
            if (v > 75)
            {
                state = VS_ChargeLevel_Above75;
            }
            else if (v > 50)
            {
                state = VS_ChargeLevel_Above50;
            }
            else if (v > 25)
            {
                state = VS_ChargeLevel_Above25;
            }
            else if (v > 5)
            {
                state = VS_ChargeLevel_Above5;
            }
            // Transitions are animated because useTransitions is true; if the template lacks the
            // named state, GoToState returns false and the current look stays.
            VisualStateManager.GoToState(this, state, true);
        }
    }
}
