/*
 * Chooses the title template for an action's target. A closed SelectedByTagTarget<T> gets the
 * ByTag template and every other non-null item gets the plain title template.
 */
using GALMEZO.Core.Scripts;
using System.Windows;
using System.Windows.Controls;

namespace GALMEZO.Views.Controls
{
    public class TargetContentTemplateInActionTitleSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (item != null && element != null) {
                var type = item.GetType();
                // Matches SelectedByTagTarget<> for any type argument. IsGenericType is checked
                // first because GetGenericTypeDefinition throws on a non-generic type.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(SelectedByTagTarget<>))
                {
                    return (element.FindResource("ScriptEventsCanvas.Actions.TargetTitle.ByTag") as DataTemplate);
                }
                else return (element.FindResource("ScriptEventsCanvas.Actions.TargetTitle") as DataTemplate);
            }
            return base.SelectTemplate(item, container);
        }
    }
}
