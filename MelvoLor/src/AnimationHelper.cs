using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace MelvoLor
{
    /// <summary>
    /// Animates a double dependency property; when the animation ends the property keeps the final
    /// value as its own (the animation is removed) and the completed handler is called.
    /// </summary>
    public static class AnimationHelper
    {
        public static void StartAnimation(UIElement animatableElement, DependencyProperty dependencyProperty,
            double toValue, double animationDurationSeconds, EventHandler completedEvent)
        {
            var animation = new DoubleAnimation
            {
                From = (double)animatableElement.GetValue(dependencyProperty),
                To = toValue,
                Duration = TimeSpan.FromSeconds(animationDurationSeconds)
            };
            animation.Completed += delegate(object sender, EventArgs e)
            {
                animatableElement.SetValue(dependencyProperty, toValue);
                animatableElement.BeginAnimation(dependencyProperty, null);
                if (completedEvent != null)
                {
                    completedEvent(sender, e);
                }
            };
            animation.Freeze();
            animatableElement.BeginAnimation(dependencyProperty, animation);
        }
    }
}
