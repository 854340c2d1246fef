// Stand-in for the Syncfusion WPF ButtonAdv: a WPF Button whose Label is its content.
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    public class ButtonAdv : Button
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(ButtonAdv), new FrameworkPropertyMetadata(null, OnLabelChanged));

        /// <summary>
        /// The text shown on the button.
        /// </summary>
        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Kept only so the XAML attribute is accepted; the button always has its normal size.
        /// </summary>
        public SizeMode SizeMode { get; set; }

        private static void OnLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ButtonAdv)d).Content = e.NewValue;
        }
    }
}
