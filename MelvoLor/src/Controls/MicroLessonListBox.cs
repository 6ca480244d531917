/*
 * A ListBox that wraps each item in a MicroLessonListBoxItem instead of a plain ListBoxItem.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelvoLor.Controls
{
    public class MicroLessonListBox :ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MicroLessonListBoxItem();
        }
    }
}
