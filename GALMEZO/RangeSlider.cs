/*
 * Draws a rounded hint label above each thumb of the toolkit range slider, showing that thumb's
 * value converted by DatTimeEx.UnixTimestampToDateTime and formatted as a long date.
 * OnApplyTemplate finds the two inner sliders and their thumbs and hooks each thumb's load,
 * drag-delta, drag-started and drag-completed events. The load and drag-delta handlers store each
 * thumb's horizontal offset within this control in private read-only properties. Those properties
 * are marked AffectsRender, so each new offset reruns OnRender, which centres both labels over
 * their thumbs, pushes them apart when they collide and keeps them inside the control. Drag start
 * and completion on either thumb are re-raised as bubbling routed events on this control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using BaseExtentionLibrary;
using GALMEZO.Database;
using Xceed.Wpf.Toolkit;

namespace GALMEZO
{
    public class RangeSlider : Xceed.Wpf.Toolkit.RangeSlider
    {
        /// <summary>
        /// Only this class holds the keys, so only it can set the thumb offsets. AffectsRender
        /// makes each new value from a Loaded or DragDelta handler invalidate rendering. Both
        /// offsets default to 0, which places both hints at the left edge until the thumbs load.
        /// </summary>
        private static readonly DependencyPropertyKey LowerThumbPossitionXPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("LowerThumbPossitionX", typeof(double), typeof(RangeSlider),
                new FrameworkPropertyMetadata(0.0d, FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly DependencyPropertyKey HigherThumbPossitionXPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("HigherThumbPossitionX", typeof(double), typeof(RangeSlider),
                new FrameworkPropertyMetadata(0.0d, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Fill for both hint rectangles. It is the default in metadata, so the one brush instance
        /// is shared by every RangeSlider that does not set its own.
        /// </summary>
        public static readonly DependencyProperty HintBackgroundProperty =
            DependencyProperty.Register("HintBackground", typeof(Brush), typeof(RangeSlider),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(41, 43, 44)),
                    FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// The <see cref="RoutedEvent"/> which will get raised when the thumb starts getting dragged by the user.
        /// </summary>
        public static readonly RoutedEvent ThumbDragStartedEvent =
            EventManager.RegisterRoutedEvent("ThumbDragStarted", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(RangeSlider));

        /// <summary>
        /// The <see cref="RoutedEvent"/> which will get raised when the thumb stops being dragged by the user.
        /// </summary>
        public static readonly RoutedEvent ThumbDragCompletedEvent =
            EventManager.RegisterRoutedEvent("ThumbDragCompleted", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(RangeSlider));

        /// <summary>
        /// These defaults apply to this type only, and OnRender uses them to build the hint text.
        /// </summary>
        static RangeSlider()
        {
            ForegroundProperty.OverrideMetadata(typeof(RangeSlider),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(173, 173, 173))));
            FontSizeProperty.OverrideMetadata(typeof(RangeSlider), new FrameworkPropertyMetadata(14.0));
        }

        /// <summary>
        /// Horizontal offset of the lower thumb's top-left corner, measured from this control's
        /// origin.
        /// </summary>
        private double LowerThumbPossitionX
        {
            get { return (double) GetValue(LowerThumbPossitionXPropertyKey.DependencyProperty); }
            set { SetValue(LowerThumbPossitionXPropertyKey, value); }
        }

        private double HigherThumbPossitionX
        {
            get { return (double) GetValue(HigherThumbPossitionXPropertyKey.DependencyProperty); }
            set { SetValue(HigherThumbPossitionXPropertyKey, value); }
        }

        public Brush HintBackground
        {
            get { return (Brush) GetValue(HintBackgroundProperty); }
            set { SetValue(HintBackgroundProperty, value); }
        }

        
        /// <summary>
        /// Occurs when the thumbs on the <see cref="RangeSlider"/> start getting dragged by the user .
        /// </summary>
        public event RoutedEventHandler ThumbDragStarted
        {
            add { AddHandler(ThumbDragStartedEvent, value); }
            remove { RemoveHandler(ThumbDragStartedEvent, value); }
        }

        /// <summary>
        /// Occurs when the thumbs on the <see cref="RangeSlider"/> stop being dragged by the user.
        /// </summary>
        public event RoutedEventHandler ThumbDragCompleted
        {
            add { AddHandler(ThumbDragCompletedEvent, value); }
            remove { RemoveHandler(ThumbDragCompletedEvent, value); }
        }


        /// <summary>
        /// Filled by OnApplyTemplate, and left null when the template lacks the named part or it
        /// has a different type. In that case no thumb handlers are attached.
        /// </summary>
        private Slider _lowerSlider;
        private Thumb _lowerThumb;
        
        private Slider _higherSlider;
        private Thumb _higherThumb;

        public override void OnApplyTemplate()
        {
            try
            {
                base.OnApplyTemplate();

                // A template can be applied more than once. Unhooking the previously found thumbs
                // stops them from updating the hints and keeps a thumb that is found again from
                // getting its handlers twice.
                if (_lowerThumb != null)
                {
                    _lowerThumb.Loaded -= _lowerThumb_Loaded;
                    _lowerThumb.DragDelta -= _lowerThumb_DragDelta;
                    _lowerThumb.DragStarted -= _thumb_DragStarted;
                    _lowerThumb.DragCompleted -= _thumb_DragCompleted;
                }

                // The inner slider is found in this control's template, but the thumb is found by
                // the name "thumb" in that slider's own template. The ?. call leaves the thumb
                // null when the slider is missing.
                _lowerSlider = Template.FindName("PART_LowerSlider", this) as Slider;

                _lowerThumb = _lowerSlider?.Template.FindName("thumb", _lowerSlider) as Thumb;
                if (_lowerThumb != null)
                {
                    _lowerThumb.Loaded += _lowerThumb_Loaded;
                    _lowerThumb.DragDelta += _lowerThumb_DragDelta;
                    _lowerThumb.DragStarted += _thumb_DragStarted;
                    _lowerThumb.DragCompleted += _thumb_DragCompleted;
                }


                if (_higherThumb != null)
                {
                    _higherThumb.Loaded -= _higherThumb_Loaded;
                    _higherThumb.DragDelta -= _higherThumb_DragDelta;
                    _higherThumb.DragStarted -= _thumb_DragStarted;
                    _higherThumb.DragCompleted -= _thumb_DragCompleted;
                }

                _higherSlider = Template.FindName("PART_HigherSlider", this) as Slider;

                _higherThumb = _higherSlider?.Template.FindName("thumb", _higherSlider) as Thumb;
                if (_higherThumb != null)
                {
                    _higherThumb.Loaded += _higherThumb_Loaded;
                    _higherThumb.DragDelta += _higherThumb_DragDelta;
                    _higherThumb.DragStarted += _thumb_DragStarted;
                    _higherThumb.DragCompleted += _thumb_DragCompleted;
                }
            }
            catch
            {
                // The control is passed to xLog.LogMethod and the exception is rethrown with its
                // original stack trace. Every method in this class ends with this same catch
                // block.
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Both thumbs share this handler, so the event does not say which thumb moved. The
        /// original drag offsets are not forwarded, and the new event is raised from this control.
        /// </summary>
        private void _thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            try
            {
                var newEventArgs = new RoutedEventArgs();
                newEventArgs.RoutedEvent = ThumbDragStartedEvent;
                RaiseEvent(newEventArgs);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// DragCompleted also fires when a drag is cancelled, and its Canceled flag is not passed
        /// on in the new event.
        /// </summary>
        private void _thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                var newEventArgs = new RoutedEventArgs();
                newEventArgs.RoutedEvent = ThumbDragCompletedEvent;
                RaiseEvent(newEventArgs);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// The thumb's own origin (0,0) is mapped into this control's coordinates, and its X
        /// becomes the stored offset. For example, a thumb 120 units from the left stores 120 and
        /// triggers a redraw.
        /// </summary>
        private void _lowerThumb_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var transform = ((FrameworkElement) sender).TransformToAncestor(this);
                var point = new Point();
                point = transform.Transform(point);
                LowerThumbPossitionX = point.X;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Mirrors the lower-thumb handler, but writes the higher offset.
        /// </summary>
        private void _higherThumb_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var transform = ((FrameworkElement)sender).TransformToAncestor(this);
                var point = new Point();
                point = transform.Transform(point);
                HigherThumbPossitionX = point.X;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Recomputes the offset the same way as on load, so the hint follows the drag. Only Loaded
        /// and DragDelta update the offsets, so a value changed by any other means leaves the
        /// stored positions as they were.
        /// </summary>
        private void _lowerThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                var transform = ((FrameworkElement) sender).TransformToAncestor(this);
                var point = new Point();
                point = transform.Transform(point);
                LowerThumbPossitionX = point.X;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Mirrors the lower-thumb drag handler for the higher thumb.
        /// </summary>
        private void _higherThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                var transform = ((FrameworkElement)sender).TransformToAncestor(this);
                var point = new Point();
                point = transform.Transform(point);
                HigherThumbPossitionX = point.X;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Each value is cast to long before conversion, so any fractional part is dropped. The
        /// text uses the current culture and this control's font and Foreground.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                base.OnRender(drawingContext);

                var lowerHintText = new FormattedText(
                    DatTimeEx.UnixTimestampToDateTime((long)_lowerSlider.Value).ToString("D"),
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                    FontSize, Foreground);
                var higherHintText = new FormattedText(
                    DatTimeEx.UnixTimestampToDateTime((long)_higherSlider.Value).ToString("D"),
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                    FontSize, Foreground);

                // Centres the text over the thumb. For a thumb at 100 with width 10 and text 80
                // wide, x = 100 + 5 - 40 = 65.
                var lowerHintTextX = LowerThumbPossitionX + _lowerThumb.ActualWidth / 2 -
                                     lowerHintText.WidthIncludingTrailingWhitespace / 2;
                // 28 is the height of the hint band at the top of the control, and the text is
                // centred vertically in it. Text 18 high gives y = 5.
                var lowerHintTextY = (28 - lowerHintText.Height) / 2;
                var lowerHintTextP = new Point(lowerHintTextX, lowerHintTextY);

                var higherHintTextX = HigherThumbPossitionX + _higherThumb.ActualWidth / 2 -
                                      higherHintText.WidthIncludingTrailingWhitespace / 2;
                var higherHintTextY = (28 - higherHintText.Height) / 2;
                var higherHintTextP = new Point(higherHintTextX, higherHintTextY);

                // Pads the text by 10 on each side. Continuing the example, the rect spans 55 to
                // 155.
                var lowerHintRect = new Rect(lowerHintTextP.X - 10, 0,
                    lowerHintText.WidthIncludingTrailingWhitespace + 20, 28);

                var higherHintRect = new Rect(higherHintTextP.X - 10, 0,
                    higherHintText.WidthIncludingTrailingWhitespace + 20, 28);
                
                // The hints count as colliding when the gap between them is under 2. A lower right
                // edge of 155 against a higher left edge of 150 gives 5, which collides.
                if (lowerHintRect.Right - higherHintRect.Left > -2)
                {
                    // midX is halfway between the thumb centres. The offsets put the lower right
                    // edge at midX - 1 and the higher left edge at midX + 1, leaving a gap of 2.
                    // With centres 105 and 125, midX is 115; a lower rect at 55–155 moves by -41,
                    // and a higher rect at 75–175 moves by +41.
                    var midX = (LowerThumbPossitionX
                                   + _lowerThumb.ActualWidth / 2
                                   + HigherThumbPossitionX
                                   + _higherThumb.ActualWidth / 2) / 2;
                    var lowerHintOffsetX = midX - lowerHintRect.Right - 1;
                    var higherHintOffsetX = midX - higherHintRect.Left + 1;
                    // A positive lower offset means the lower hint already ends left of midX - 1.
                    // It stays put, and the higher hint moves only far enough for its left edge to
                    // land at lower.Right + 2. The else branch does the mirror case, putting the
                    // lower right edge at higher.Left - 2.
                    if (lowerHintOffsetX > 0)
                    {
                        higherHintOffsetX -= lowerHintOffsetX;
                        lowerHintOffsetX = 0;
                    }
                    else if (higherHintOffsetX < 0)
                    {
                        lowerHintOffsetX -= higherHintOffsetX;
                        higherHintOffsetX = 0;
                    }

                    lowerHintRect.Offset(lowerHintOffsetX,
                        0);
                    higherHintRect.Offset(higherHintOffsetX, 0);
                    lowerHintTextP.X += lowerHintOffsetX;
                    higherHintTextP.X += higherHintOffsetX;
                }

                // Clamps the lower hint to the left edge. If that brings it back within 2 of the
                // higher hint, the higher hint is pushed right so its left edge sits at
                // lower.Right + 2.
                if (lowerHintRect.Left < 0)
                {
                    lowerHintTextP.X -= lowerHintRect.Left;
                    lowerHintRect.Offset(-lowerHintRect.Left, 0);
                    var xd = lowerHintRect.Right - higherHintRect.Left;
                    if (xd > -2)
                    {
                        higherHintTextP.X += xd + 2;
                        higherHintRect.Offset(xd + 2, 0);
                    }
                }

                // Clamps the higher hint to the right edge and pushes the lower hint left to keep
                // the gap of 2. This step runs last, so when both hints cannot fit within
                // ActualWidth, the right edge takes precedence.
                if (higherHintRect.Right > ActualWidth)
                {
                    higherHintTextP.X += ActualWidth - higherHintRect.Right;
                    higherHintRect.Offset(ActualWidth - higherHintRect.Right, 0);
                    var xd = lowerHintRect.Right - higherHintRect.Left;
                    if (xd > -2)
                    {
                        lowerHintTextP.X -= xd + 2;
                        lowerHintRect.Offset(-xd - 2, 0);
                    }
                }

                // The rounded rectangles use a corner radius of 4 and no outline. They are drawn
                // before the text so the text paints over their fill.
                drawingContext.DrawRoundedRectangle(HintBackground, null, lowerHintRect, 4, 4);
                drawingContext.DrawRoundedRectangle(HintBackground, null, higherHintRect, 4, 4);

                drawingContext.DrawText(lowerHintText, lowerHintTextP);
                drawingContext.DrawText(higherHintText, higherHintTextP);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
}
