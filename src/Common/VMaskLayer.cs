/*
 * Keeps one adorner mask per key over the main window's content. Show first closes any mask under
 * the same key and then adds a new one. Close removes the mask from the dictionary and from its
 * adorner layer.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using pelriLin.Controls;

namespace pelriLin.Common
{
    /// <summary>
    /// 在主窗口上按键值铺一层半透明遮罩（VVisualMaskLayer），内容居中显示
    /// </summary>
    public static class VMaskLayer
    {
        private static readonly Dictionary<string, VVisualMaskLayer> Layers = new Dictionary<string, VVisualMaskLayer>();

        public static void Show(string key, UIElement content)
        {
            Close(key);
            var element = VWindow.MainWindow.Content as UIElement;
            var adornerLayer = element == null ? null : AdornerLayer.GetAdornerLayer(element);
            // Without an adorner layer nothing is shown and the key is not recorded.
            if (adornerLayer == null)
                return;
            var layer = new VVisualMaskLayer(element, content);
            adornerLayer.Add(layer);
            Layers[key] = layer;
        }

        public static void Close(string key)
        {
            if (!Layers.TryGetValue(key, out var layer))
                return;
            Layers.Remove(key);
            AdornerLayer.GetAdornerLayer(layer.AdornedElement)?.Remove(layer);
            layer.Clear();
        }
    }
}
