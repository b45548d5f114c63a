// Stand-in for DevExpress.Xpf.Gauges: a circular gauge with its scales and needles, drawing nothing.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Gauges
{
    public class ArcScaleNeedle : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(ArcScaleNeedle), new PropertyMetadata(0.0));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }

    public class ArcScale : FrameworkElement
    {
        public ObservableCollection<ArcScaleNeedle> Needles { get; } = new ObservableCollection<ArcScaleNeedle>();

        public double StartValue { get; set; }
        public double EndValue { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
    }

    public class CircularGaugeControl : Control
    {
        public ObservableCollection<ArcScale> Scales { get; } = new ObservableCollection<ArcScale>();
    }
}
