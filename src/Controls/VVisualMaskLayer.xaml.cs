/*
 * Dims an adorned element with a 30% black overlay that hosts a supplied content element. The
 * adorner owns a single Grid kept in its own VisualCollection, and it reports that collection to
 * WPF through GetVisualChild and VisualChildrenCount. Clear empties the overlay.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace pelriLin.Controls
{
    public class VVisualMaskLayer : Adorner
    {
        private Grid VisualContent;
        private VisualCollection VisualCollection;
        /// <summary>
        /// The Grid is sized from the adorned element's ActualWidth and ActualHeight at
        /// construction and is not resized afterwards. The cast throws if element is not a
        /// FrameworkElement.
        /// </summary>
        public VVisualMaskLayer(UIElement element, UIElement content) : base(element)
        {
            VisualCollection = new VisualCollection(this);
            VisualContent = new Grid { Width = ((FrameworkElement)element).ActualWidth, Height = ((FrameworkElement)element).ActualHeight, Background = new SolidColorBrush(Colors.Black) { Opacity = 0.3 } };
            VisualContent.Children.Add(content);
            VisualCollection.Add(VisualContent);
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A Frame child keeps the Grid and only drops the Frame's page; any other child discards
        /// the Grid, which makes later Clear and ArrangeOverride calls no-ops.
        /// </summary>
        public void Clear()
        {
            if (VisualContent == null || VisualContent.Children.Count == 0) return;

            if (VisualContent.Children[0] is Frame)
            {
                (VisualContent.Children[0] as Frame).Content = null;
            }
            else
            {
                VisualContent = null;
            }
            VisualCollection.Clear();
        }

        protected override Visual GetVisualChild(int index)
        {
            return VisualCollection[index];
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return VisualCollection.Count;
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            VisualContent?.Arrange(new Rect(new Point(0, 0), VisualContent.DesiredSize));
            return base.ArrangeOverride(finalSize);
        }
    }
}
