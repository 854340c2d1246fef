/*
 * Reads a grid row's id, tree level and model version id from its "Id", "tree_level" and
 * "ModelVersionId" entries. A missing key throws KeyNotFoundException, and a non-numeric level or
 * version throws FormatException.
 */
using Assemble.Desktop.Common;
using Assemble.Public.Data.Grid;
using System;
using System.Collections.Generic;

namespace ClassEditor.Models
{
    class UpdateIdParams
    {
        public string RowId { get; private set; }
        public int RowLevel { get; private set; }
        public long ModelVersionId { get; private set; }

        const string _rowId = "Id";
        const string _treeLevel = "tree_level";
        public const string _modelVersionId = "ModelVersionId";

        internal UpdateIdParams(Dictionary<string, string> row)
        {
            RowId = row[_rowId];
            RowLevel = int.Parse(row[_treeLevel]);
            ModelVersionId = Int64.Parse(row[_modelVersionId]);
        }
    }
}
