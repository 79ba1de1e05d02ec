using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace ColouredProgressBar
{
    /// <summary>
    /// Ten bars side by side, coloured from red to green, lit from the left up to Value (0 to 100):
    /// each bar stands for ten points, so 70 lights seven bars.
    /// </summary>
    public class ProgressItemsControl : ItemsControl
    {
        private const int NumberOfBars = 10;
        private static readonly Brush UnlitBrush = Brushes.LightGray;
        private int _value;

        public ProgressItemsControl()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);

            var bar = new FrameworkElementFactory(typeof(Rectangle));
            bar.SetValue(FrameworkElement.WidthProperty, 12.0);
            bar.SetValue(FrameworkElement.HeightProperty, 16.0);
            bar.SetValue(FrameworkElement.MarginProperty, new Thickness(1, 0, 1, 0));
            bar.SetValue(Shape.FillProperty, UnlitBrush);
            ItemTemplate = new DataTemplate { VisualTree = bar };
        }

        /// <summary>
        /// Progress from 0 to 100. The bars are lit once layout has generated them, so this can be
        /// set right after SetItemSource.
        /// </summary>
        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(_LightBars));
            }
        }

        /// <summary>
        /// Builds the ten steps, each ten points long with its own colour.
        /// </summary>
        public void SetItemSource()
        {
            var steps = new List<StepItem>();
            for (int i = 0; i < NumberOfBars; i++)
            {
                steps.Add(new StepItem
                {
                    Index = i,
                    Length = 100 / NumberOfBars,
                    Brush = new SolidColorBrush(_StepColor((double)i / (NumberOfBars - 1)))
                });
            }
            ItemsSource = steps;
        }

        /// <summary>
        /// Red at 0, yellow at 0.5, green at 1.
        /// </summary>
        private static Color _StepColor(double position)
        {
            byte red = (byte)(position < 0.5 ? 255 : 255 * 2 * (1 - position));
            byte green = (byte)(position < 0.5 ? 200 * 2 * position : 200);
            return Color.FromRgb(red, green, 0);
        }

        private void _LightBars()
        {
            foreach (Rectangle bar in this.FindAllVisualDescendants().OfType<Rectangle>())
            {
                var step = bar.DataContext as StepItem;
                if (step != null)
                {
                    bar.Fill = (step.Index + 1) * step.Length <= _value ? step.Brush : UnlitBrush;
                }
            }
        }
    }
}
