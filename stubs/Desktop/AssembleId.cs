// Stand-in for the maker's shared desktop library (Assemble.Desktop.Common.Models), written from ClassEditor's callers.
using Assemble.Public.Data.Projects;
using System.Collections.Generic;

namespace Assemble.Desktop.Common.Models
{
    /// <summary>
    /// Names one element of a grid row: its model version and the id the viewer knows it by. Equal
    /// when both are equal.
    /// </summary>
    public class AssembleId
    {
        public AssembleId(Dictionary<string, string> row, FederatedView view)
        {
            ModelVersionId = long.Parse(row["ModelVersionId"]);
            HoopViewerId = ModelVersionId + "/" + row["SourceDocumentId"] + "/" + row["SourceId"];
        }

        public long ModelVersionId { get; }

        /// <summary>
        /// The model version, source document id and source id, e.g. "10/1/101".
        /// </summary>
        public string HoopViewerId { get; }

        public override bool Equals(object obj)
        {
            return obj is AssembleId other && other.ModelVersionId == ModelVersionId && other.HoopViewerId == HoopViewerId;
        }

        public override int GetHashCode()
        {
            return HoopViewerId.GetHashCode();
        }
    }
}
