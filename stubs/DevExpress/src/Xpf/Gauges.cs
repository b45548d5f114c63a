// Stand-in for DevExpress.Xpf.Gauges: a circular gauge with its scales and needles, drawing nothing.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Gauges
{
    public class ArcScaleNeedle : FrameworkElement { }

    public class ArcScale : FrameworkElement
    {
        public ObservableCollection<ArcScaleNeedle> Needles { get; } = new ObservableCollection<ArcScaleNeedle>();
    }

    public class CircularGaugeControl : Control
    {
        public ObservableCollection<ArcScale> Scales { get; } = new ObservableCollection<ArcScale>();
    }
}
