/*
 * Picks a data template for a clause's second argument by reflection. It reads the item's
 * secondArgument property, takes the first generic type argument of that value's runtime type, and
 * returns the Double, Enum, Counters or Teams template found in the container's resources. Checks
 * run in that order, and FindResource throws if a key is missing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GALMEZO.Views.Controls
{
    public class SecondArgumentInClauseSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (item != null && element != null)
            {
                // Requires item to have a public secondArgument property holding a non-null value
                // of a generic type; otherwise GetProperty, GetValue or the index into an empty
                // argument array fails. For example, a value of some G<double> gives
                // typeof(double).
                Type type = item.GetType().GetProperty("secondArgument").GetValue(item).GetType().GetGenericArguments()[0];
                if (type.Equals(typeof(double)))
                {
                    return element.FindResource("ScriptEventsCanvas.IClause.SecondArgumentTemplate.Double") as DataTemplate;
                }
                else if (type.IsEnum)
                {
                    return element.FindResource("ScriptEventsCanvas.IClause.SecondArgumentTemplate.Enum") as DataTemplate;
                }
                else if (type.Equals(typeof(Core.Scripts.Counter)))
                {
                    return element.FindResource("ScriptEventsCanvas.IClause.SecondArgumentTemplate.Counters") as DataTemplate;
                }
                else if (type.Equals(typeof(Core.Scripts.Team)))
                {
                    return element.FindResource("ScriptEventsCanvas.IClause.SecondArgumentTemplate.Teams") as DataTemplate;
                }
            }
            // Reached for a null item, a container that is not a FrameworkElement, or an argument
            // type that matches none of the four checks.
            return base.SelectTemplate(item, container);
        }
    }
}
