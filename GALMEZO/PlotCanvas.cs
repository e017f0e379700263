/*
 * Draws a WPF line chart of several value series over a grid, with a strip of titles along the
 * bottom, and tracks which column the mouse is over. OnRender works out the grid from the control
 * size and places each Plot's values at column centres. It smooths them into Bezier segments with
 * InterpolatePointWithBeizerCurves and draws them, blurred through RenderBlurred while
 * IsUpdatingPlots is set. OnPreviewMouseMove and OnMouseLeave write the read-only
 * HighlightedTitle, whose AffectsRender flag brings a redraw that adds value hints and highlights
 * labels for that column. Exceptions in the static constructor and the overrides are passed to
 * xLog.LogMethod and rethrown.
 */
using BaseExtentionLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace GALMEZO
{
    public class PlotCanvas : Control
    {
        public static readonly DependencyProperty TitlesProperty;
        public static readonly DependencyProperty PeriodsEnabledProperty;
        public static readonly DependencyProperty GridBrushProperty;
        public static readonly DependencyProperty GridThicknessProperty;
        public static readonly DependencyProperty MaxGridHeightProperty;
        public static readonly DependencyProperty DotThicknessProperty;
        public static readonly DependencyProperty StrokeThicknessProperty;
        public static readonly DependencyProperty PlotsProperty;
        public static readonly DependencyProperty IsUpdatingPlotsProperty;
        public static readonly DependencyProperty HintedForegroundProperty;
        public static readonly DependencyProperty BottomPanelTopMarginProperty;
        public static readonly DependencyProperty BottomPanelHeightProperty;
        public static readonly DependencyProperty BottomPanelCornerRadiusProperty;
        public static readonly DependencyProperty BottomPanelBackgroundProperty;
        /// <summary>
        /// Write key for the read-only HighlightedTitle; SetValue needs this key, so bindings and
        /// outside code can read the value but only this class and its subclasses can set it.
        /// </summary>
        private static readonly DependencyPropertyKey HighlightedTitleKey;
        public static readonly DependencyProperty HighlightedTitleProperty;
        /// <summary>
        /// Only some properties are registered with AffectsRender; changing the others, such as
        /// GridBrush, DotThickness or the bottom panel sizes, does not by itself cause a redraw.
        /// </summary>
        static PlotCanvas()
        {
            TitlesProperty = DependencyProperty.Register(nameof(Titles), typeof(string[]), typeof(PlotCanvas),
                new FrameworkPropertyMetadata(new string[] { "28 Ноября", "29 Ноября", "30 Ноября", "1 Декабря", "2 Декабря", "3 Декабря", "4 Декабря", "5 Декабря" }, FrameworkPropertyMetadataOptions.AffectsRender));
            PeriodsEnabledProperty = DependencyProperty.Register(nameof(PeriodsEnabled), typeof(bool), typeof(PlotCanvas),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
            GridBrushProperty = DependencyProperty.Register(nameof(GridBrush), typeof(Brush), typeof(PlotCanvas),
                new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0x29, 0x2b, 0x2c))));
            GridThicknessProperty = DependencyProperty.Register(nameof(GridThickness), typeof(double), typeof(PlotCanvas),
                new PropertyMetadata(1d));
            MaxGridHeightProperty = DependencyProperty.Register(nameof(MaxGridHeight), typeof(double), typeof(PlotCanvas),
                new PropertyMetadata(60d));
            DotThicknessProperty = DependencyProperty.Register(nameof(DotThickness), typeof(double), typeof(PlotCanvas),
                new PropertyMetadata(9d));
            StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(PlotCanvas),
                new FrameworkPropertyMetadata(3d, FrameworkPropertyMetadataOptions.AffectsRender));
            PlotsProperty = DependencyProperty.Register(nameof(Plots), typeof(IEnumerable<Plot>), typeof(PlotCanvas),
                new FrameworkPropertyMetadata(new Plot[]
                {
                    new Plot(new double[]{0, 0, 2, 8, 1, 4, 8, 5, 6, 0}, new SolidColorBrush(Color.FromRgb(0xe7, 0x4c, 0x3c)), "{0} чел."),
                    new Plot(new double[]{0, 0, 3, 6, 1, 4, 2, 5, 5, 0, 2, 6}, new SolidColorBrush(Color.FromRgb(0x2a, 0x57, 0x69)), "+ {0} RUB"),
                    new Plot(new double[]{0, 0, 3, 5, 1, 4, 0, 0, 5, 0, 2, 0}, new SolidColorBrush(Color.FromRgb(0x7e, 0x57, 0xc2)), "{0}"),
                },
                FrameworkPropertyMetadataOptions.AffectsRender));
            IsUpdatingPlotsProperty = DependencyProperty.Register(nameof(IsUpdatingPlots), typeof(bool), typeof(PlotCanvas),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
            HintedForegroundProperty = DependencyProperty.Register(nameof(HintedForeground), typeof(Brush), typeof(PlotCanvas),
                new PropertyMetadata(Brushes.White));
            BottomPanelTopMarginProperty = DependencyProperty.Register(nameof(BottomPanelTopMargin), typeof(double), typeof(PlotCanvas), 
                new PropertyMetadata(24d));
            BottomPanelHeightProperty = DependencyProperty.Register(nameof(BottomPanelHeight), typeof(double), typeof(PlotCanvas), 
                new PropertyMetadata(37d));
            BottomPanelCornerRadiusProperty = DependencyProperty.Register(nameof(BottomPanelCornerRadius), typeof(double), typeof(PlotCanvas), 
                new PropertyMetadata(4d));
            BottomPanelBackgroundProperty = DependencyProperty.Register(nameof(BottomPanelBackground), typeof(Brush), typeof(PlotCanvas),
                new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0x29, 0x2b, 0x2c))));

            // Starts at -1, which fails the >= 0 check in OnRender, so no hints are drawn until
            // the mouse moves over the control.
            HighlightedTitleKey = DependencyProperty.RegisterReadOnly(nameof(HighlightedTitle), typeof(int), typeof(PlotCanvas),
                new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.AffectsRender));
            HighlightedTitleProperty = HighlightedTitleKey.DependencyProperty;
            // Gives this control its own defaults for the inherited Foreground, FontSize and
            // Background; a failure is logged with the type and rethrown, so type initialisation
            // still fails.
            try
            {
                ForegroundProperty.OverrideMetadata(typeof(PlotCanvas), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xad, 0xad, 0xad))));
                FontSizeProperty.OverrideMetadata(typeof(PlotCanvas), new FrameworkPropertyMetadata(14d));
                BackgroundProperty.OverrideMetadata(typeof(PlotCanvas), new FrameworkPropertyMetadata(Brushes.Transparent));
            }
            catch
            {
                xLog.LogMethod(typeof(PlotCanvas));
                throw;
            }
        }
        public string[] Titles
        {
            get => (string[])GetValue(TitlesProperty);
            set => SetValue(TitlesProperty, value);
        }
        public bool PeriodsEnabled
        {
            get => (bool)GetValue(PeriodsEnabledProperty);
            set => SetValue(PeriodsEnabledProperty, value);
        }
        public Brush GridBrush
        {
            get => (Brush)GetValue(GridBrushProperty);
            set => SetValue(GridBrushProperty, value);
        }
        public double GridThickness
        {
            get => (double)GetValue(GridThicknessProperty);
            set => SetValue(GridThicknessProperty, value);
        }
        public double MaxGridHeight
        {
            get => (double)GetValue(MaxGridHeightProperty);
            set => SetValue(MaxGridHeightProperty, value);
        }
        public double DotThickness
        {
            get => (double)GetValue(DotThicknessProperty);
            set => SetValue(DotThicknessProperty, value);
        }
        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }
        public IEnumerable<Plot> Plots
        {
            get => (IEnumerable<Plot>)GetValue(PlotsProperty);
            set => SetValue(PlotsProperty, value);
        }
        public bool IsUpdatingPlots
        {
            get => (bool)GetValue(IsUpdatingPlotsProperty);
            set => SetValue(IsUpdatingPlotsProperty, value);
        }
        public Brush HintedForeground
        {
            get => (Brush)GetValue(HintedForegroundProperty);
            set => SetValue(HintedForegroundProperty, value);
        }
        public double BottomPanelTopMargin
        {
            get => (double)GetValue(BottomPanelTopMarginProperty);
            set => SetValue(BottomPanelTopMarginProperty, value);
        }
        public double BottomPanelHeight
        {
            get => (double)GetValue(BottomPanelHeightProperty);
            set => SetValue(BottomPanelHeightProperty, value);
        }
        public double BottomPanelCornerRadius
        {
            get => (double)GetValue(BottomPanelCornerRadiusProperty);
            set => SetValue(BottomPanelCornerRadiusProperty, value);
        }
        public Brush BottomPanelBackground
        {
            get => (Brush)GetValue(BottomPanelBackgroundProperty);
            set => SetValue(BottomPanelBackgroundProperty, value);
        }
        /// <summary>
        /// Column index under the mouse, or Int32.MinValue once the mouse leaves; OnRender uses it
        /// to pick the value at index HighlightedTitle + 2 of each plot and the bottom labels to
        /// highlight.
        /// </summary>
        public int HighlightedTitle
        {
            get => (int)GetValue(HighlightedTitleProperty);
            protected set => SetValue(HighlightedTitleKey, value);
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                base.OnRender(drawingContext);
                // Filling the whole area, even with the Transparent default, makes the control
                // hit-testable everywhere, so mouse moves over empty parts of the chart still
                // reach OnPreviewMouseMove.
                drawingContext.DrawRectangle(Background, null, new Rect(0, 0, ActualWidth, ActualHeight));
                Pen gridPen = new Pen(GridBrush, GridThickness);
                // The grid starts 15 px down and ends BottomPanelTopMargin above the bottom panel,
                // which takes the last BottomPanelHeight pixels.
                Rect gridArea = new Rect(0, 15, ActualWidth, ActualHeight - 15 - BottomPanelTopMargin - BottomPanelHeight);
                // Splits the grid height into the fewest equal rows that are no taller than
                // MaxGridHeight: a 200 px grid with MaxGridHeight 60 gives ceil(3.33) = 4 rows of
                // 50 px, with lines at 15, 65, 115, 165 and 215.
                double yPeriod = gridArea.Height / Math.Ceiling(gridArea.Height / MaxGridHeight);
                for (double y = gridArea.Top; y <= gridArea.Bottom; y += yPeriod)
                {
                    drawingContext.DrawLine(gridPen, new Point(gridArea.Left, y), new Point(gridArea.Right, y));
                }
                // One column per title, or one fewer with PeriodsEnabled, because the titles then
                // mark column boundaries: 8 titles across 800 px give 100 px columns, or about
                // 114.3 px with periods.
                double xPeriod = gridArea.Width / (Titles.Length - (PeriodsEnabled ? 1 : 0));
                for (double x = gridArea.Left; x <= gridArea.Right; x += xPeriod)
                {
                    drawingContext.DrawLine(gridPen, new Point(x, gridArea.Top), new Point(x, gridArea.Bottom));
                }

                //Отрисовка линий и втулок
                List<Tuple<string, Point, Brush, bool>> hints = new List<Tuple<string, Point, Brush, bool>>();
                foreach (Plot plot in Plots)
                {
                    // Each plot is scaled to its own maximum, so its largest value reaches the
                    // grid top; an all-zero plot uses 1 instead, which avoids dividing by zero and
                    // leaves the line on the bottom edge.
                    double maxValue = plot.Values.Max();
                    if (maxValue == 0) maxValue = 1;
                    Pen plotPen = new Pen(plot.Stroke, StrokeThickness);
                    // Starting at -2 puts value index k in column k - 2, centred at (k - 1.5) *
                    // xPeriod; the first two values land at -1.5 and -0.5 columns, left of the
                    // visible area, and only shape how the curve enters column 0.
                    int i = -2;
                    List<Point> points = new List<Point>();
                    foreach (double point in plot.Values)
                    {
                        points.Add(new Point(
                            gridArea.Left + (i + 0.5) * xPeriod,
                            gridArea.Bottom - gridArea.Height / maxValue * point
                        ));
                        i++;
                    }
                    var interpolationResult = InterpolatePointWithBeizerCurves(points);
                    // Consecutive Bezier segments share end points, so the figure needs only the
                    // first point as its start and the segments supply the rest.
                    PathFigure figure = new PathFigure
                    {
                        StartPoint = points[0]
                    };
                    foreach (var bezier in interpolationResult)
                        figure.Segments.Add(new BezierSegment(bezier.FirstControlPoint, bezier.SecondControlPoint, bezier.EndPoint, true));
                    PathGeometry pathGeometry = new PathGeometry(new PathFigure[] { figure });
                    // While updating, the curve and its dots are drawn off-screen at the control's
                    // full size and painted back over the same rectangle with blur radius 30, so
                    // the positions match the unblurred drawing.
                    if (IsUpdatingPlots)
                    {
                        (drawingContext).RenderBlurred(
                            ActualWidth,
                            ActualHeight,
                            new Rect(0, 0, ActualWidth, ActualHeight),
                            30,
                            dc =>
                            {
                                dc.DrawGeometry(null, plotPen, pathGeometry);
                                points.ForEach(p => dc.DrawEllipse(plot.Stroke, null, p, DotThickness / 2, DotThickness / 2));
                            });
                    }
                    else
                    {
                        drawingContext.DrawGeometry(null, plotPen, pathGeometry);
                        points.ForEach(p => drawingContext.DrawEllipse(plot.Stroke, null, p, DotThickness / 2, DotThickness / 2));
                    }
                    // A hint is collected only when the plot has a value for the highlighted
                    // column, that is when index HighlightedTitle + 2 exists; its anchor is that
                    // value's point on screen and its fourth item, the pinned flag, starts false.
                    if (HighlightedTitle >= 0 && HighlightedTitle + 2 < plot.Values.Count())
                    {
                        hints.Add(new Tuple<string, Point, Brush, bool>(
                            plot.Format(plot.Values[HighlightedTitle + 2]),
                            points.ElementAt(HighlightedTitle + 2),
                            plot.Stroke, false));
                    }
                }
                // Sorting the hints from top to bottom lets the spacing loop compare each hint
                // only with its neighbours; the comparer truncates the Y difference to an int.
                hints.Sort((x, y) => (int)(x.Item2.Y - y.Item2.Y));
                bool needToRecheck = false;
                int safeCounter = 0;
                // Repeats passes over neighbouring hints until a pass makes no downward push, with
                // at most 100 passes, so that hint pills 30 px tall stop overlapping. A hint with
                // its fourth item true has been pushed up from the grid bottom; it is not moved
                // down again, and it limits how low the hint above it may go.
                do
                {
                    needToRecheck = false;
                    for (int i = 0; i < hints.Count - 1; i++)
                    {
                        var firstHint = hints[i];
                        var secondHint = hints[i + 1];
                        double dY = secondHint.Item2.Y - firstHint.Item2.Y;
                        // Room the upper hint has to rise without coming closer than 30 px to the
                        // hint above it, or to the grid top for the first hint; clamped so it is
                        // never negative.
                        double freeSpace = Math.Max(0, firstHint.Item2.Y - (i == 0 ? gridArea.Top : hints[i - 1].Item2.Y) - 30);
                        // The small tolerance keeps pairs that are exactly 30 px apart, give or
                        // take rounding, from counting as overlapping.
                        if (dY < 30 - 0.00001)
                        {
                            // With enough room, only the upper hint rises, by the missing 30 - dY,
                            // which leaves the pair exactly 30 px apart.
                            if (freeSpace >= 30 - dY)
                            {
                                hints.RemoveAt(i);
                                hints.Insert(i, new Tuple<string, Point, Brush, bool>(
                                    firstHint.Item1,
                                    new Point(firstHint.Item2.X, firstHint.Item2.Y - (30 - dY)),
                                    firstHint.Item3, false
                                )); ;
                            }
                            else
                            {
                                // Without enough room, the upper hint rises by all the free space
                                // and the lower one, unless pinned, drops by the rest. Example:
                                // hints at 100 and 110, with the one above at 60, give dY 10 and
                                // free space 10, so they move to 90 and 120.
                                hints.RemoveAt(i);
                                hints.Insert(i, new Tuple<string, Point, Brush, bool>(
                                    firstHint.Item1,
                                    new Point(firstHint.Item2.X, firstHint.Item2.Y - freeSpace),
                                    firstHint.Item3, false));
                                if (!secondHint.Item4)
                                {
                                    hints.RemoveAt(i + 1);
                                    hints.Insert(i + 1, new Tuple<string, Point, Brush, bool>(
                                        secondHint.Item1,
                                        new Point(secondHint.Item2.X, secondHint.Item2.Y + (30 - dY) - freeSpace),
                                        secondHint.Item3, false));
                                }
                                // Distance by which the lower hint now sits past its limit: 30 px
                                // above the next hint if that one is pinned, otherwise the grid
                                // bottom. A positive overflow lifts both hints by that amount and
                                // pins the lower one.
                                double overflow = (hints[i + 1].Item2.Y) - (i + 2 < hints.Count && hints[i + 2].Item4 ? hints[i + 2].Item2.Y - 30 : gridArea.Bottom);
                                if (overflow > 0)
                                {
                                    firstHint = hints[i];
                                    secondHint = hints[i + 1];
                                    hints.RemoveAt(i);
                                    hints.Insert(i, new Tuple<string, Point, Brush, bool>(
                                       firstHint.Item1,
                                       new Point(firstHint.Item2.X, firstHint.Item2.Y - overflow),
                                       firstHint.Item3, false
                                   ));
                                    hints.RemoveAt(i + 1);
                                    hints.Insert(i + 1, new Tuple<string, Point, Brush, bool>(
                                        secondHint.Item1,
                                        new Point(secondHint.Item2.X, secondHint.Item2.Y - overflow),
                                        secondHint.Item3, true
                                    ));
                                }
                                // A downward push may have crowded the hints further down, so
                                // another pass is requested.
                                needToRecheck = true;
                            }
                        }
                    }
                    safeCounter++;
                } while (needToRecheck && safeCounter < 100);

                //Отрисовка подсказок
                foreach (var hint in hints)
                {
                    FormattedText hintText = new FormattedText(
                        hint.Item1, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                        new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, HintedForeground);
                    // The text is centred on the anchor, and the pill behind it is 30 px tall, 11
                    // px wider on each side, with a 15 px corner radius so its ends are fully
                    // round; that 30 px height is the spacing the loop above keeps.
                    Point tPos = new Point(hint.Item2.X - hintText.WidthIncludingTrailingWhitespace / 2, hint.Item2.Y - hintText.Height / 2);
                    Rect r = new Rect(tPos.X - 11, hint.Item2.Y - 15, hintText.Width + 22, 30);
                    drawingContext.DrawRoundedRectangle(hint.Item3, null, r, 15, 15);
                    drawingContext.DrawText(hintText, tPos);
                }

                //Отрисовка нижней панели с датами
                Rect bottomPanel = new Rect(0, ActualHeight - BottomPanelHeight, ActualWidth, BottomPanelHeight);
                drawingContext.DrawRoundedRectangle(BottomPanelBackground, null, bottomPanel, BottomPanelCornerRadius, BottomPanelCornerRadius);
                for (int i = 0; i < Titles.Length; i++)
                {
                    // A label is highlighted when it is the title of the highlighted column, or,
                    // with PeriodsEnabled, the title just after it, because the column then lies
                    // between titles i and i + 1.
                    FormattedText label = new FormattedText(
                        Titles[i], System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                        new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize,
                        (((i == HighlightedTitle) || (PeriodsEnabled && (i - 1 == HighlightedTitle))) ? HintedForeground : Foreground))
                    {
                        MaxTextHeight = bottomPanel.Height
                    };
                    // A label may spread over any empty or null titles that follow it: a title
                    // followed by two empty ones gets 3 * xPeriod.
                    double maxSpace = xPeriod;
                    for (int j = i + 1; j < Titles.Length; j++)
                    {
                        if (!String.IsNullOrEmpty(Titles[j]))
                            break;
                        maxSpace += xPeriod;
                    }
                    label.MaxTextWidth = maxSpace;
                    label.TextAlignment = TextAlignment.Center;
                    // Without periods, label i is centred in column i, which spans i * xPeriod to
                    // (i + 1) * xPeriod.
                    Point labelPosition = new Point(bottomPanel.Left + i * xPeriod, (bottomPanel.Top + (bottomPanel.Height - label.Height) / 2));
                    // With periods, each title is centred on its grid line, so its box starts half
                    // a column to the left. The first and last titles get half the width and are
                    // aligned left and right, which keeps them inside the panel; the last box ends
                    // exactly at the right edge.
                    if (PeriodsEnabled)
                    {
                        if (i == 0)
                        {
                            label.MaxTextWidth /= 2;
                            label.TextAlignment = TextAlignment.Left;
                        }
                        else if (i == Titles.Length - 1)
                        {
                            label.MaxTextWidth /= 2;
                            label.TextAlignment = TextAlignment.Right;
                            labelPosition.X -= xPeriod / 2;
                        }
                        else
                        {
                            labelPosition.X -= xPeriod / 2;
                        }
                    }
                    drawingContext.DrawText(label, labelPosition);
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        protected override void OnPreviewMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                base.OnPreviewMouseMove(e);
                Point p = e.GetPosition(this);
                // Uses the same column width as OnRender, since the grid spans the full control
                // width; the Y position is ignored. At x = 250 with 100 px columns the column is
                // 2. The result can pass the last column or the plot data, and OnRender's index
                // checks then draw no hint for it.
                double xPeriod = ActualWidth / (Titles.Length - (PeriodsEnabled ? 1 : 0));
                int curHighlight = (int)Math.Truncate(p.X / xPeriod);
                // Writing only when the column changes avoids needless redraws, because every
                // write to this AffectsRender property triggers one.
                if (curHighlight != HighlightedTitle)
                {
                    HighlightedTitle = curHighlight;
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                base.OnMouseLeave(e);
                // Int32.MinValue fails the hint check and equals no label index, which clears all
                // highlighting.
                HighlightedTitle = Int32.MinValue;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        /// <summary>
        /// Builds one cubic Bezier segment for each consecutive pair of points and returns null for
        /// fewer than three points. For the segment P0 to P1 it uses the point before P0 and the
        /// point after P1, repeating P0 or P1 when there is none, takes the midpoints of the three
        /// chords, and moves along the line between neighbouring midpoints in the ratio of the
        /// chord lengths.
        /// </summary>
        public static List<BeizerCurveSegment> InterpolatePointWithBeizerCurves(List<Point> points)
        {
            if (points.Count < 3)
                return null;
            List<BeizerCurveSegment> result = new List<BeizerCurveSegment>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                double x0 = points[i].X;
                double y0 = points[i].Y;
                double x1 = points[i + 1].X;
                double y1 = points[i + 1].Y;
                double x0m, y0m, x1p, y1p;
                if (i == 0)
                {
                    var p = points[i];
                    x0m = p.X;
                    y0m = p.Y;
                }
                else
                {
                    x0m = points[i - 1].X;
                    y0m = points[i - 1].Y;
                }
                if (i == points.Count - 2)
                {
                    var p = points[i + 1];
                    x1p = p.X;
                    y1p = p.Y;
                }
                else
                {
                    x1p = points[i + 2].X;
                    y1p = points[i + 2].Y;
                }
                double xc1 = (x0m + x0) / 2;
                double yc1 = (y0m + y0) / 2;
                double xc2 = (x0 + x1) / 2;
                double yc2 = (y0 + y1) / 2;
                double xc3 = (x1 + x1p) / 2;
                double yc3 = (y1 + y1p) / 2;
                double len1 = Math.Sqrt((x0 - x0m) * (x0 - x0m) + (y0 - y0m) * (y0 - y0m));
                double len2 = Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0));
                double len3 = Math.Sqrt((x1p - x1) * (x1p - x1) + (y1p - y1) * (y1p - y1));
                // Chords of 30 and 10 give k1 = 0.75, which places m1 three quarters of the way
                // from midpoint c1 to midpoint c2, so longer chords pull the tangent point
                // further.
                double k1 = len1 / (len1 + len2);
                double k2 = len2 / (len2 + len3);
                double xm1 = xc1 + (xc2 - xc1) * k1;
                double ym1 = yc1 + (yc2 - yc1) * k1;
                double xm2 = xc2 + (xc3 - xc2) * k2;
                double ym2 = yc2 + (yc3 - yc2) * k2;
                // Equals P0 plus half the vector from m1 to the middle chord midpoint c2.
                double xc10 = xm1 + (xc2 - xm1) * 0.5 + x0 - xm1;
                double yc10 = ym1 + (yc2 - ym1) * 0.5 + y0 - ym1;
                // Same construction around P1, starting from m2; the x part uses c2 and the y part
                // uses c3.
                double xc20 = xm2 + (xc2 - xm2) * 0.5 + x1 - xm2;
                double yc20 = ym2 + (yc3 - ym2) * 0.5 + y1 - ym2;
                // When P0 is a peak, a trough or level with a neighbour, its control point moves
                // to P0's height at the segment's horizontal middle, so the curve has a flat
                // tangent there and does not overshoot the data; y values 10, 20, 5 make 20 a
                // peak.
                if (y0m <= y0 && y0 >= y1 || y0m >= y0 && y0 <= y1)
                {
                    xc10 = (x0 + x1) / 2;
                    yc10 = y0;
                }
                if (y0 <= y1 && y1 >= y1p || y0 >= y1 && y1 <= y1p)
                {
                    xc20 = (x0 + x1) / 2;
                    yc20 = y1;
                }
                result.Add(new BeizerCurveSegment
                {
                    StartPoint = new Point(x0, y0),
                    EndPoint = new Point(x1, y1),
                    FirstControlPoint = i == 0 ? new Point(x0, y0) : new Point(xc10, yc10),
                    SecondControlPoint = i == points.Count - 2 ? new Point(x1, y1) : new Point(xc20, yc20)
                });
            }
            return result;
        }

        public class BeizerCurveSegment
        {
            public Point StartPoint { get; set; }
            public Point EndPoint { get; set; }
            public Point FirstControlPoint { get; set; }
            public Point SecondControlPoint { get; set; }
        }

        /// <summary>
        /// One series: its values, the brush used for its line, dots and hint pill, and the
        /// function that turns a value into hint text.
        /// </summary>
        public class Plot
        {
            public double[] Values { get; private set; }
            public Brush Stroke { get; private set; }
            public string StringFormat { get; private set; }
            public FormatDelegate Format { get; private set; }
            public delegate string FormatDelegate(double value);
            /// <summary>
            /// Shared by both public constructors; a null delegate falls back to String.Format with
            /// the stored format string, in which the value is argument {0}.
            /// </summary>
            private Plot(double[] values, Brush stroke, string formatAsString, FormatDelegate formatAsFunc)
            {
                Values = values;
                Stroke = stroke;
                StringFormat = formatAsString;
                Format = formatAsFunc ?? FormatByStringFormat;
            }
            public Plot(double[] values, Brush stroke, string format) : this(values, stroke, format, null) { }
            public Plot(double[] values, Brush stroke, FormatDelegate format) : this(values, stroke, null, format) { }
            protected string FormatByStringFormat(double value)
            {
                return String.Format(StringFormat, value);
            }
        }
    }

    public static class DrawingContextExtension
    {
        /// <summary>
        /// Draws the action off-screen on a temporary element that carries a BlurEffect, captures
        /// it in a 96 DPI bitmap of width by height pixels, with the sizes truncated to int, and
        /// draws that bitmap into targetRect. Arrange gives the element its size before it is
        /// rendered.
        /// </summary>
        public static void RenderBlurred(
            this DrawingContext dc,
            double width,
            double height,
            Rect targetRect,
            double blurRadius,
            Action<DrawingContext> action
            )
        {
            Rect raRect = new Rect(0, 0, width, height);
            Placeholder derivedVisual = new Placeholder(action)
            {
                Width = width,
                Height = height,
                Effect = new BlurEffect()
                {
                    Radius = blurRadius
                }
            };
            derivedVisual.Arrange(raRect);
            RenderTargetBitmap bitmap = new RenderTargetBitmap(
                (int)width, (int)height, 96, 96, PixelFormats.Default);
            bitmap.Render(derivedVisual);
            dc.DrawImage(bitmap, targetRect);
        }

        /// <summary>
        /// Element whose only content is whatever the supplied action draws, so the blur applies to
        /// exactly that drawing.
        /// </summary>
        private class Placeholder : FrameworkElement
        {
            Action<DrawingContext> action;
            public Placeholder(Action<DrawingContext> action)
            {
                this.action = action;
            }
            protected override void OnRender(DrawingContext drawingContext)
            {
                base.OnRender(drawingContext);
                action(drawingContext);
            }
        }
    }
}
