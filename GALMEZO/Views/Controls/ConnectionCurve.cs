/*
 * Holds four Point dependency properties for a connection line: a start point, two tangent points
 * and an end point. The class draws nothing itself and registers no change callbacks. Any visible
 * curve therefore comes from a template or style that binds to these points.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALMEZO.Views.Controls
{
    public class ConnectionCurve : Control
    {

        public Point startPoint
        {
            get { return (Point)GetValue(startPointProperty); }
            set { SetValue(startPointProperty, value); }
        }
        /// <summary>
        /// The metadata gives no default value, so each of the four points starts at (0,0) until it
        /// is set or bound.
        /// </summary>
        public static readonly DependencyProperty startPointProperty = DependencyProperty.Register("startPoint", typeof(Point), typeof(ConnectionCurve), new PropertyMetadata());

        /// <summary>
        /// Paired with startPoint the same way secondTangentPoint is paired with endPoint. All four
        /// are independent values, and nothing here enforces any relation between them.
        /// </summary>
        public Point firstTangentPoint
        {
            get { return (Point)GetValue(firstTangentPointProperty); }
            set { SetValue(firstTangentPointProperty, value); }
        }
        public static readonly DependencyProperty firstTangentPointProperty = DependencyProperty.Register("firstTangentPoint", typeof(Point), typeof(ConnectionCurve), new PropertyMetadata());

        public Point secondTangentPoint
        {
            get { return (Point)GetValue(secondTangentPointProperty); }
            set { SetValue(secondTangentPointProperty, value); }
        }
        public static readonly DependencyProperty secondTangentPointProperty = DependencyProperty.Register("secondTangentPoint", typeof(Point), typeof(ConnectionCurve), new PropertyMetadata());

        public Point endPoint
        {
            get { return (Point)GetValue(endPointProperty); }
            set { SetValue(endPointProperty, value); }
        }
        public static readonly DependencyProperty endPointProperty = DependencyProperty.Register("endPoint", typeof(Point), typeof(ConnectionCurve), new PropertyMetadata());
    }
}
