/*
 * Chooses the data template for a target item by testing it against seven custom target types in a
 * fixed order. It returns the resource keyed for the first match, and Target.CommonTemplate for
 * any other non-null item. Resources are found through FindResource from the container upward,
 * which throws if a key is missing.
 */
using GALMEZO.Core.Scripts;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GALMEZO.Views.Controls
{
    public class TargetContentTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (item != null && element != null) {
                Type type = item.GetType();
                // IsAssignableFrom also matches subclasses and implementers. When an item's type
                // fits more than one of these tests, the earliest test decides the template, so
                // reordering them changes results.
                if (typeof(CustomPlayerTarget).IsAssignableFrom(type)) {
                    return (element.FindResource("Target.CustomPlayerTarget") as DataTemplate);
                }
                else if (typeof(CustomPlayersTarget).IsAssignableFrom(type)) {
                    return (element.FindResource("Target.CustomPlayersTarget") as DataTemplate);
                }
                else if (typeof(CustomTeamTarget).IsAssignableFrom(type)) {
                    return (element.FindResource("Target.CustomTeamTarget") as DataTemplate);
                }
                else if (typeof(CustomTeamsTarget).IsAssignableFrom(type)) {
                    return (element.FindResource("Target.CustomTeamsTarget") as DataTemplate);
                }
                else if (typeof(CustomGameTarget).IsAssignableFrom(type)) {
                    return (element.FindResource("Target.CustomGameTarget") as DataTemplate);
                }
                else if (typeof(CustomAULInGameTarget).IsAssignableFrom(type)) {
                    return (element.FindResource("Target.CustomAULInGameTarget") as DataTemplate);
                }
                else if (typeof(CustomCounterTarget).IsAssignableFrom(type)) {
                    return (element.FindResource("Target.CustomCounterTarget") as DataTemplate);
                }
                return (element.FindResource("Target.CommonTemplate") as DataTemplate);
            }
            // Only a null item or a container that is not a FrameworkElement reaches the base
            // selector.
            return base.SelectTemplate(item, container);
        }
    }
}
