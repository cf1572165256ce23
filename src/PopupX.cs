/*
 * Wires a Popup so it closes when the pointer leaves its content or when the surrounding
 * ScrollViewer scrolls, and stops scrolling inside the popup from being treated as an outer
 * scroll.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace pelriLin
{
    public class PopupX
    {
        MethodInfo method;


        Popup xPopup;
        ScrollViewer xScrollViewer;
        ScrollViewer xPopupScrollViewer;

        /// <summary>
        /// Popup.Child must already be set, because the constructor attaches a handler to it, and
        /// the popup is closed at once either way.
        /// </summary>
        public PopupX(Popup popup, ScrollViewer scrollViewer, ScrollViewer sv = null)
        {
            xPopup = popup;

            xPopup.Child.AddHandler(UIElement.MouseLeaveEvent, new MouseEventHandler(delegate (object s, MouseEventArgs e)
            {
                xPopup.IsOpen = false;
            }));

            xScrollViewer = scrollViewer;

            xScrollViewer.ScrollChanged += new ScrollChangedEventHandler(delegate (object s, ScrollChangedEventArgs e)
            {
                xPopup.IsOpen = false;
                e.Handled = true;
            });

            method = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.NonPublic | BindingFlags.Instance);

            xPopup.IsOpen = false;

            xPopupScrollViewer = sv ?? xPopup.Child.FindChild<ScrollViewer>();

            if (xPopupScrollViewer == null)
            {
                return;
            }
            // Marking the inner scroll handled keeps it from bubbling to the outer handler, which
            // would otherwise close the popup when the popup sits inside xScrollViewer.
            xPopupScrollViewer.ScrollChanged += new ScrollChangedEventHandler(delegate (object s, ScrollChangedEventArgs e)
            {
                e.Handled = true;
            });

        }
    }
}
