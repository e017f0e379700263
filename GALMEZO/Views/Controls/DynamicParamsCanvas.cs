/*
 * Lays out the dynamic parameters of the current rules as rows on a canvas, one row for each
 * parameter whose action's executor has the same IsAul flag as this canvas. Each row is a
 * four-column grid: a read-only running number, the parameter's comment, a connector drawn by
 * addLink, and the parameter's editor produced by getWrapper with that wrapper's own template.
 * updateChildren rebuilds every row from scratch and guards against re-entry with IsUpdateRunning.
 */
using GALMEZO.Core.Scripts;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GALMEZO.Views.Controls
{
    public class DynamicParamsCanvas : ScriptEventsCanvas
    {
        /// <summary>
        /// Builds the connector as a horizontal StackPanel holding a dot, a cubic curve and a
        /// second dot, placed in grid column 2. The curve's two control points sit at the
        /// horizontal midpoint, one level with each end. Example: from (0,0) to (80,0) both control
        /// points are (40,0), which gives a straight line.
        /// </summary>
        internal override StackPanel addLink(Point start, Point end)
        {
            StackPanel parent = new StackPanel();
            parent.SetValue(Grid.ColumnProperty, 2);
            parent.Orientation = Orientation.Horizontal;
            parent.VerticalAlignment = VerticalAlignment.Center;
            parent.Margin = new Thickness(10, 10, 0, 0);

            Ellipse circle = new Ellipse();
            circle.Fill = new SolidColorBrush(Color.FromRgb(173, 173, 173));
            circle.Width = circle.Height = 5;
            // Offsetting by half of the 5-unit diameter puts the dot's centre on the given point
            // as a Canvas position.
            Canvas.SetLeft(circle, start.X - 2.5);
            Canvas.SetTop(circle, start.Y - 2.5);
            parent.Children.Add(circle);

            ConnectionCurve connectionCurve = new ConnectionCurve();
            connectionCurve.Margin = new Thickness(0, 3, 0, 0);
            connectionCurve.startPoint = start;
            connectionCurve.endPoint = end;
            connectionCurve.firstTangentPoint = new Point((connectionCurve.startPoint.X + connectionCurve.endPoint.X) / 2, connectionCurve.startPoint.Y);
            connectionCurve.secondTangentPoint= new Point((connectionCurve.startPoint.X + connectionCurve.endPoint.X) / 2, connectionCurve.endPoint.Y);
            parent.Children.Add(connectionCurve);

            circle = new Ellipse();
            circle.Fill = new SolidColorBrush(Color.FromRgb(173, 173, 173));
            circle.Width = circle.Height = 5;
            Canvas.SetLeft(circle, end.X - 2.5);
            Canvas.SetTop(circle, end.Y - 2.5);
            parent.Children.Add(circle);
            return parent;
        }

        internal override void updateChildren()
        {
            // Re-entry guard: a nested call made while the rows are being built returns at once
            // instead of clearing the canvas mid-build.
            if (IsUpdateRunning)
            {
                return;
            }
            IsUpdateRunning = true;
            // Every update starts from an empty canvas, so rows are never patched in place; the
            // first row starts at the padding's top-left corner.
            Children.Clear();
            double left = Padding.Left;
            double top = Padding.Top;

            // TryFindResource returns null when the style is missing, and the text boxes then keep
            // their default style.
            Style textBoxHinted = (Style)TryFindResource("TextBox.Hinted");

            if (Rules != null)
            {
                int index = 1;
                // Numbering restarts at 1 on each update and counts only the parameters that pass
                // the IsAul filter, so each number is the row's position in this view.
                foreach(var parameter in Rules.Dynamics.Where(a => a.action.eventExecutor.IsAul == IsAul))
                {
                    TextBox numBox = new TextBox();
                    numBox.Text = index.ToString();
                    numBox.Style = textBoxHinted;
                    numBox.IsEnabled = false;
                    numBox.IsReadOnly = true;
                    numBox.FontSize = 15;
                    numBox.MaxWidth = 100;
                    numBox.Height = 40;
                    numBox.Margin = new Thickness(20, 10, 0, 0);
                    numBox.VerticalAlignment = VerticalAlignment.Center;
                    numBox.SetValue(Grid.ColumnProperty, 0);
                    numBox.TextWrapping = TextWrapping.Wrap;

                    TextBox commentBox = new TextBox();
                    commentBox.Text = parameter.Comment;
                    commentBox.IsEnabled = false;
                    commentBox.IsReadOnly = true;
                    commentBox.Style = textBoxHinted;
                    commentBox.FontSize = 15;
                    commentBox.MaxWidth = 600;
                    commentBox.Height = 40;
                    commentBox.Margin = new Thickness(20, 10, 0, 0);
                    commentBox.VerticalAlignment = VerticalAlignment.Center;
                    commentBox.SetValue(Grid.ColumnProperty, 1);
                    commentBox.TextWrapping = TextWrapping.Wrap;

                    var wrapper = getWrapper(parameter.action,parameter);
                    ContentControl wrapperControl = new ContentControl();
                    wrapperControl.Content = wrapper;
                    wrapperControl.ContentTemplate = wrapper.contentTemplate;
                    wrapperControl.SetValue(Grid.ColumnProperty, 3);


                    // Columns 0 and 1 size to their text boxes, and column 2 is fixed at 100
                    // pixels for the connector; column 3 holds the editor.
                    Grid gridAction = new Grid();
                    ColumnDefinition columnDefinition1 = new ColumnDefinition();
                    columnDefinition1.Width = new GridLength(0, GridUnitType.Auto);
                    ColumnDefinition columnDefinition2 = new ColumnDefinition();
                    columnDefinition2.Width = new GridLength(0, GridUnitType.Auto);
                    ColumnDefinition columnDefinition3 = new ColumnDefinition();
                    columnDefinition3.Width = new GridLength(100, GridUnitType.Pixel);
                    ColumnDefinition columnDefinition4 = new ColumnDefinition();
                    columnDefinition4.Width = new GridLength(0, GridUnitType.Star);

                    gridAction.ColumnDefinitions.Add(columnDefinition1);
                    gridAction.ColumnDefinitions.Add(columnDefinition2);
                    gridAction.ColumnDefinitions.Add(columnDefinition3);
                    gridAction.ColumnDefinitions.Add(columnDefinition4);

                    gridAction.Children.Add(numBox);
                    gridAction.Children.Add(commentBox);
                    // Every row's connector runs from x 0 to x 80 at the same height, so all rows
                    // draw the same straight link.
                    gridAction.Children.Add(addLink(new Point(0, 0), new Point(80, 0)));
                    gridAction.Children.Add(wrapperControl);
                    Canvas.SetTop(gridAction, top);
                    Canvas.SetLeft(gridAction, left);
                    Children.Add(gridAction);
                    // Rows are stacked at a fixed pitch of 75 units regardless of their actual
                    // height: the first at Padding.Top, the next 75 below, and so on.
                    top += 75;
                    index++;
                }
            }
            IsUpdateRunning = false;
        }
    }
}
