// Stand-in for the maker's shared WPF control library (Assemble.Desktop.WpfControl), written from ClassEditor's callers.
using Assemble.Public.Data;
using Assemble.Public.Data.Projects;
using System.Collections.Generic;
using System.Linq;

namespace Assemble.Desktop.WpfControl
{
    /// <summary>
    /// One property of an element as the property list shows it.
    /// </summary>
    public class PropertyRow
    {
        public PropertyRow(string id, string name, string value, bool isNumeric)
        {
            Id = id;
            Name = name;
            Value = value;
            IsNumeric = isNumeric;
        }

        public string Id { get; }
        public string Name { get; }
        public string Value { get; }
        public bool IsNumeric { get; }

        /// <summary>
        /// The row and the rows below it; a plain row has none below it.
        /// </summary>
        public virtual IEnumerable<PropertyRow> GetNodeAndDescendants()
        {
            return new[] { this };
        }

        /// <summary>
        /// Selects the elements whose values equal every row's value: the first row gives the rule,
        /// each later row a constraint.
        /// </summary>
        public static Rule GetRule(IEnumerable<PropertyRow> rows)
        {
            var first = rows.First();
            return new Rule(first.Id, new[] { new Condition(Operator.Equals, first.Value) })
            {
                PropertyType = PropertyType.TextValue,
                Constraints = rows.Skip(1).Select(r => new Constraint(r.Id, new[] { new Condition(Operator.Equals, r.Value) }) { PropertyType = PropertyType.TextValue }).ToList()
            };
        }
    }
}
