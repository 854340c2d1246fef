// Stand-in for the maker's shared desktop library (Assemble.Desktop.Common.Models), written from ClassEditor's callers.
using System.Collections.Generic;
using System.Linq;

namespace Assemble.Desktop.Common.Models
{
    /// <summary>
    /// The property values to write to a set of elements. Two updates with the same pairs are equal,
    /// so the rows that get the same values share one request.
    /// </summary>
    public class AssembleUpdate
    {
        public Dictionary<string, string> Updates { get; } = new Dictionary<string, string>();

        public void Add(string propertyId, string value)
        {
            Updates[propertyId] = value;
        }

        public override bool Equals(object obj)
        {
            return obj is AssembleUpdate other && other.Updates.Count == Updates.Count && !Updates.Except(other.Updates).Any();
        }

        public override int GetHashCode()
        {
            return Updates.Aggregate(0, (hash, pair) => hash ^ pair.GetHashCode());
        }

        public override string ToString()
        {
            return string.Join("; ", Updates.Select(pair => pair.Key + "=" + pair.Value));
        }
    }
}
