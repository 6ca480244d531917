/*
 * Routed event arguments that add a public ErrorException field, which the constructor leaves
 * null, for carrying an exception.
 */
using System;
using System.Windows;

namespace MelvoLor.Controls
{
    public class GifImageExceptionRoutedEventArgs : RoutedEventArgs
    {
        public Exception ErrorException;

        public GifImageExceptionRoutedEventArgs(RoutedEvent routedEvent, object obj)
            : base(routedEvent, obj)
        {
        }
    }
}
