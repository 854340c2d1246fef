using Assemble.Desktop.WpfControl;
using System.Collections.Generic;

namespace ClassEditor.ViewModels
{
    /// <summary>
    /// Carries the element properties now shown (null when none are).
    /// </summary>
    internal class InstancePropertiesChangeEvent
    {
        internal IEnumerable<PropertyRow> Properties { get; private set; }

        internal InstancePropertiesChangeEvent(IEnumerable<PropertyRow> props)
        {
            this.Properties = props;
        }
    }
}
