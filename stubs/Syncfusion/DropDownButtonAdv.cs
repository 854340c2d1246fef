// Stand-in for the Syncfusion WPF DropDownButtonAdv: a ContentControl drawn as a ToggleButton (its Label) that opens a Popup showing its content, a DropDownMenuGroup.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Syncfusion.Windows.Tools.Controls
{
    public class DropDownButtonAdv : ContentControl
    {
        /// <summary>
        /// The toggle shows the label and opens the popup; the popup presents the content (the
        /// menu group), which stays this control's logical child, so its bindings see the
        /// window's DataContext and element names.
        /// </summary>
        private const string _templateXaml =
            "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'" +
            "                 xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'" +
            "                 TargetType='ContentControl'>" +
            "    <Grid>" +
            "        <ToggleButton x:Name='PART_ToggleButton'" +
            "                      Padding='{TemplateBinding Padding}'" +
            "                      Content='{Binding Label, RelativeSource={RelativeSource TemplatedParent}}' />" +
            "        <Popup IsOpen='{Binding IsChecked, ElementName=PART_ToggleButton, Mode=TwoWay}'" +
            "               PlacementTarget='{Binding ElementName=PART_ToggleButton}'" +
            "               Placement='Bottom'" +
            "               StaysOpen='False'>" +
            "            <Border Background='{x:Static SystemColors.MenuBrush}'" +
            "                    BorderBrush='{x:Static SystemColors.ActiveBorderBrush}'" +
            "                    BorderThickness='1'>" +
            "                <ContentPresenter />" +
            "            </Border>" +
            "        </Popup>" +
            "    </Grid>" +
            "</ControlTemplate>";

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(DropDownButtonAdv), new FrameworkPropertyMetadata(null));

        public DropDownButtonAdv()
        {
            Template = (ControlTemplate)XamlReader.Parse(_templateXaml);
            AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnMenuItemClick));
        }

        /// <summary>
        /// The text shown on the button.
        /// </summary>
        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// A chosen item closes the drop-down.
        /// </summary>
        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (GetTemplateChild("PART_ToggleButton") is ToggleButton toggleButton)
            {
                toggleButton.IsChecked = false;
            }
        }
    }
}
