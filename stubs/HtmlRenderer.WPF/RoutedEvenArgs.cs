/*
 * Part of the HtmlRenderer.WPF stand-in: the routed event arguments (the library's own spelling,
 * RoutedEvenArgs) and handler delegate that carry HtmlRenderer.Core's event data.
 */
using System.Windows;

namespace TheArtOfDev.HtmlRenderer.WPF
{
    public delegate void RoutedEventHandler<T>(object sender, RoutedEvenArgs<T> args) where T : class;

    public class RoutedEvenArgs<T> : RoutedEventArgs where T : class
    {
        public RoutedEvenArgs(RoutedEvent routedEvent, T data) : base(routedEvent)
        {
            Data = data;
        }

        /// <summary>
        /// The HtmlRenderer.Core event data.
        /// </summary>
        public T Data { get; }
    }
}
