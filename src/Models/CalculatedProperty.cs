/*
 * Holds one calculated property: the filters that choose the rows, the calculation text, and the
 * id of the property that receives the result. GetRule turns the filters into a single visibility
 * rule. ToString gives a multi-line text used when logging.
 */
using Assemble.Public.Data.Projects;
using System.Collections.Generic;
using System.IO;

namespace ClassEditor.Models
{
    public class CalculatedProperty
    {
        public string UpdatePropertyId { get; set; }
        public List<Filter> Filters { get; set; }
        public string Calculation { get; set; }
        public CalculatedProperty()
        { }
        public CalculatedProperty(List<Filter> filters, string calculation, string updatePropertyId)
        {
            this.Filters = filters;
            this.Calculation = calculation;
            this.UpdatePropertyId = updatePropertyId;
        }
        /// <summary>
        /// Folds all filters into one Rule. The first filter creates it and each later filter adds
        /// a constraint, so filters on Level and then Phase give a Level rule constrained by Phase.
        /// An empty list returns null.
        /// </summary>
        internal static Rule GetRule(List<Filter> filters)
        {
            Rule rule = null;
            foreach (var filter in filters)
            {
                if (rule == null)
                {
                    filter.AddCondition(out rule);
                }
                else
                {
                    filter.AddConstraint(rule);
                }
            }
            return rule;
        }
        internal Rule GetRule()
        {
            return GetRule(Filters);
        }
        public override string ToString()
        {
            var sw = new StringWriter();
            sw.WriteLine("Calculation:" + Calculation);
            Filters.ForEach(f => sw.WriteLine(f));
            sw.WriteLine("Update Property Id:" + UpdatePropertyId);
            return sw.ToString();
        }
    }
}
