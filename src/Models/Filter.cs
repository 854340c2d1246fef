/*
 * One filter on a property: the property id and the values to match. It can either start a
 * visibility Rule or add itself as a constraint to an existing one. In both cases each selected
 * value becomes an Equals condition typed as text.
 */
using System.Collections.Generic;
using Assemble.Public.Data;
using Assemble.Public.Data.Projects;
using System.IO;

namespace ClassEditor.Models
{
    public class Filter
    {
        public Filter() { }
        public Filter(string propertyId, List<string> selectedValues)
        {
            this.PropertyId = propertyId;
            this.SelectedValues = selectedValues;
        }
        public string PropertyId { get; set; }
        public List<string> SelectedValues { get; set; }

        internal void AddCondition(out Rule rule)
        {
            var conditions = new List<Condition>();
            foreach (var selectedValue in SelectedValues)
            {
                conditions.Add(new Condition(Operator.Equals, selectedValue));
            }

            // With SelectedValues ["1","2"], the new rule on PropertyId carries two Equals
            // conditions, one for each value.
            rule = new Rule(PropertyId, conditions.ToArray())
            {
                PropertyType = PropertyType.TextValue
            };
        }

        internal void AddConstraint(Rule rule)
        {
            var conditions = new List<Condition>();
            foreach (var selectedValue in SelectedValues)
            {
                conditions.Add(new Condition(Operator.Equals, selectedValue));
            }

            // Appends to the existing rule's Constraints, so the rule must already exist.
            // CalculatedProperty.GetRule ensures this by building the rule from the first filter.
            rule.Constraints.Add(new Constraint(PropertyId, conditions.ToArray()) { PropertyType = PropertyType.TextValue });
        }

        /// <summary>
        /// Yields one line such as "Filter Property:P Values:[a][b]", ending in a newline.
        /// </summary>
        public override string ToString()
        {
            var sw = new StringWriter();
            sw.Write("Filter Property:" + PropertyId + " Values:");
            foreach (var val in SelectedValues)
            {
                sw.Write("[" + val + "]");
            }
            sw.WriteLine();
            return sw.ToString();
        }
    }
}
