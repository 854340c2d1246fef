// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble.Public.Data.Projects
{
    /// <summary>
    /// Holds for an element whose value of Property equals one of the conditions' values and
    /// for which every constraint holds too.
    /// </summary>
    public class Rule
    {
        public Rule(string property, Condition[] conditions)
        {
            Property = property;
            Conditions = conditions;
        }
        public string Property { get; }
        public IEnumerable<Condition> Conditions { get; }
        public List<Constraint> Constraints { get; set; } = new List<Constraint>();
        public int? Count { get; set; }
        public bool IsExcluded { get; set; }
        public bool MergeDisabled { get; set; }
        public Data.PropertyType PropertyType { get; set; }
        public int? TargetId { get; set; }
        public int? VersionId { get; set; }
    }
}
