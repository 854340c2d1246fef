// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble.Public.Data.Projects
{
    public class FederatedView
    {
        public int Id { get; set; }
        public int ProjectId { get; set; }
        public string Name { get; set; }
        public List<Model> SelectedModels { get; set; } = new List<Model>();
        public int? TakeoffGroupingId { get; set; }
        public Grid.RuleSet VisibilityRules { get; set; } = new Grid.RuleSet();
        public List<Grid.FederatedColumn> AdditionalColumns { get; set; } = new List<Grid.FederatedColumn>();
        public Grouping Grouping { get; set; }
    }
}
