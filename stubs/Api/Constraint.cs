// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble.Public.Data.Projects
{
    public class Constraint
    {
        public Constraint(string property, Condition[] conditions)
        {
            Property = property;
            Conditions = conditions;
        }
        public string Property { get; }
        public IEnumerable<Condition> Conditions { get; }
        public int? Count { get; set; }
        public bool IsExcluded { get; set; }
        public Data.PropertyType PropertyType { get; set; }
    }
}
