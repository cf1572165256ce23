/*
 * Defines a lookless icon control whose look comes from the default style keyed by its own type,
 * which is expected to supply a PART_IconBackground border and a PART_IconContentTextBlock text
 * block.
 */
using System;
using System.Windows;
using System.Windows.Controls;

// 默认样式在本程序集的 Themes/Generic.xaml
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace pelriLin
{
    [TemplatePart(Name = ElementIconBackground, Type = typeof(Border))]
    [TemplatePart(Name = ElementIconContentTextBlock, Type = typeof(TextBlock))]
    public class VIconFont : Control
    {
        private const string ElementIconBackground = "PART_IconBackground";
        private const string ElementIconContentTextBlock = "PART_IconContentTextBlock";


        static VIconFont()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VIconFont), new FrameworkPropertyMetadata(typeof(VIconFont)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Changing Icon re-measures the parent and redraws, so swapping in a glyph of a different
        /// width resizes the layout.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(object), typeof(VIconFont), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsRender));
        public object Icon
        {
            get { return this.GetValue(IconProperty); }
            set { this.SetValue(IconProperty, value); }
        }
    }
}
