using Assemble.Desktop.WpfControl;
using System.Collections.Generic;

namespace ClassEditor.ViewModels
{
    /// <summary>
    /// Carries the property rows now selected in the property list (null when none are).
    /// </summary>
    internal class InstanceSelectedPropertiesChangeEvent
    {
        internal IEnumerable<PropertyRow> Properties { get; private set; }

        internal InstanceSelectedPropertiesChangeEvent(IEnumerable<PropertyRow> props)
        {
            this.Properties = props;
        }
    }
}
