/*
 * Defines a ShaderEffect subclass whose constructor performs no setup.
 */
using System.Windows.Media.Effects;
using System.Windows;

namespace pelriLin.Controls
{
    public class BoxShadowEffect : ShaderEffect
    {
        public BoxShadowEffect()
        {
        }
    }
}
