/*
 * A Button subclass adding three dependency properties for its template: a Geometry, a Space
 * spacing value and a CornerRadius. The class contains no behaviour of its own, so how these
 * values affect the look depends on the style applied to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GALMEZO.Views.Controls
{
    public class GeometryButton : Button
    {
        /// <summary>
        /// Defaults to null, so a button with no geometry set has only what its template draws
        /// without it.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty =
            DependencyProperty.Register("Geometry", typeof(Geometry), typeof(GeometryButton),
                                        new PropertyMetadata(null));

        [System.ComponentModel.Category("Galmezo")]
        [System.ComponentModel.DisplayName("Geometry")]
        public Geometry Geometry
        {
            get
            {
                return (Geometry)GetValue(GeometryProperty);
            }
            set
            {
                SetValue(GeometryProperty, value);
            }
        }

        /// <summary>
        /// Defaults to 0. The 0d literal matters because the metadata default must be a double for
        /// a double-typed property.
        /// </summary>
        public static readonly DependencyProperty SpaceProperty =
            DependencyProperty.Register("Space", typeof(double), typeof(GeometryButton),
                                        new PropertyMetadata(0d));

        [System.ComponentModel.Category("Galmezo")]
        [System.ComponentModel.DisplayName("Space")]
        public double Space
        {
            get
            {
                return (double)GetValue(SpaceProperty);
            }
            set
            {
                SetValue(SpaceProperty, value);
            }
        }

        /// <summary>
        /// Defaults to a uniform radius of 0, so corners are square unless a value is set.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(GeometryButton),
                                        new PropertyMetadata(new CornerRadius(0)));

        [System.ComponentModel.Category("Galmezo")]
        [System.ComponentModel.DisplayName("CornerRadius")]
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }
    }
}
