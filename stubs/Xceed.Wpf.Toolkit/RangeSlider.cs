// Small stand-in for Xceed.Wpf.Toolkit.RangeSlider (Extended WPF Toolkit), written here from its callers
// (statisticspage.xaml and GALMEZO.RangeSlider, which derives from it), not the maker's code.
// Two Slider parts, PART_LowerSlider and PART_HigherSlider (template in Themes/Generic.xaml, each thumb named
// "thumb"), over Minimum..Maximum, bound to LowerValue and HigherValue; the lower value is kept at or below the
// higher one. Horizontal only; no range dragging, ticks or step settings.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    [TemplatePart(Name = "PART_LowerSlider", Type = typeof(Slider))]
    [TemplatePart(Name = "PART_HigherSlider", Type = typeof(Slider))]
    public class RangeSlider : Control
    {
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(100.0));

        public static readonly DependencyProperty LowerValueProperty =
            DependencyProperty.Register(nameof(LowerValue), typeof(double), typeof(RangeSlider),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty HigherValueProperty =
            DependencyProperty.Register(nameof(HigherValue), typeof(double), typeof(RangeSlider),
                new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private Slider lowerSlider;
        private Slider higherSlider;

        static RangeSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RangeSlider), new FrameworkPropertyMetadata(typeof(RangeSlider)));
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        public double HigherValue
        {
            get { return (double)GetValue(HigherValueProperty); }
            set { SetValue(HigherValueProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (lowerSlider != null)
            {
                lowerSlider.ValueChanged -= LowerSlider_ValueChanged;
            }
            if (higherSlider != null)
            {
                higherSlider.ValueChanged -= HigherSlider_ValueChanged;
            }

            lowerSlider = GetTemplateChild("PART_LowerSlider") as Slider;
            higherSlider = GetTemplateChild("PART_HigherSlider") as Slider;
            // the parts' own templates now, so a derived control can find their thumbs in its OnApplyTemplate
            lowerSlider?.ApplyTemplate();
            higherSlider?.ApplyTemplate();

            if (lowerSlider != null)
            {
                lowerSlider.ValueChanged += LowerSlider_ValueChanged;
            }
            if (higherSlider != null)
            {
                higherSlider.ValueChanged += HigherSlider_ValueChanged;
            }
        }

        private void LowerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue > HigherValue)
            {
                lowerSlider.Value = HigherValue;
            }
        }

        private void HigherSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue < LowerValue)
            {
                higherSlider.Value = LowerValue;
            }
        }
    }
}
