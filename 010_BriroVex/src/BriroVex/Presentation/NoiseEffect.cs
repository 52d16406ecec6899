/*
 * A WPF pixel shader effect that blends the element it is applied to with a tiled noise texture.
 * Sampler register 0 holds the element's own rendering, sampler register 1 holds the noise brush,
 * and Ratio is sent to constant register 0. The constructor loads the compiled shader and noise
 * image from the BriroVex assembly resources, then pushes the initial property values to the
 * shader.
 */
using System;

namespace BriroVex.Presentation
{
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Effects;

    public class NoiseEffect : ShaderEffect
    {
        public NoiseEffect()
        {
            PixelShader = new PixelShader();
            PixelShader.UriSource = new Uri("pack://application:,,,/BriroVex;component/Resources/Noise.ps");

            var bmp = new System.Windows.Media.Imaging.BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri("pack://application:,,,/BriroVex;component/Resources/noise.png");
            bmp.EndInit();
            // The noise image repeats in 800 by 600 device-independent tiles, so its scale does
            // not change with the element's size.
            RandomInput = new ImageBrush(bmp) { TileMode = TileMode.Tile, Viewport = new Rect(0, 0, 800, 600), ViewportUnits = BrushMappingMode.Absolute };

            // Without these calls the shader would not receive the initial values, including the
            // 0.5 default Ratio, until each property changed.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(RandomInputProperty);
            UpdateShaderValue(RatioProperty);
        }

        public static readonly DependencyProperty InputProperty =
             ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(NoiseEffect), 0);

        public static readonly DependencyProperty RandomInputProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("RandomInput", typeof(NoiseEffect), 1);

        public static readonly DependencyProperty RatioProperty =
                DependencyProperty.Register("Ratio", typeof(double), typeof(NoiseEffect),
                        new UIPropertyMetadata(0.5, PixelShaderConstantCallback(0)));

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        public Brush RandomInput
        {
            get { return (Brush)GetValue(RandomInputProperty); }
            set { SetValue(RandomInputProperty, value); }
        }

        public double Ratio
        {
            get { return (double)GetValue(RatioProperty); }
            set { SetValue(RatioProperty, value); }
        }
    }
}
