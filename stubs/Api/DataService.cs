// Stand-in for the project server's client library (data service); written from ClassEditor's callers.
using Assemble.Public.Data.Details;
using Assemble.Public.Data.Grid;
using Assemble.Public.Data.Projects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Assemble.Api.Services
{
    /// <summary>
    /// Grid rows, element properties and updates, computed from the site's model versions.
    /// </summary>
    public class DataService
    {
        private const string _appliedMessage = "Your changed data has been applied.";
        private const string _assembleName = "AssembleName";
        private static readonly string[] _standardColumns = { _assembleName, "TakeoffQuantity", "TakeoffUnitAbbreviation" };

        private readonly Site _site;

        internal DataService(Site site)
        {
            _site = site;
        }

        /// <summary>
        /// The rows of the elements of the requested versions that the rule set lets through, in
        /// depth-first order: one group row per distinct value of each grouping property (levels
        /// 0..n-1), one item row per distinct AssembleName (level n), then the instance rows
        /// (level n+1); only levels 0..ExpandLevel. Group and item row ids are paths such as
        /// "g:Level 1/i:Wall"; an instance row's id is the element's id. Rows is null when no
        /// element matches.
        /// </summary>
        public Task<GridDataSlim> GetGridDataAsync(int projectId, GridDataRequest request)
        {
            var groupingProperties = FindGrouping(projectId, request.GroupingId)?.Properties ?? new List<string>();
            var columns = _standardColumns
                .Concat((request.AdditionalColumns ?? new List<FederatedColumn>()).Select(c => c.Id))
                .Distinct()
                .ToList();
            var rules = request.RuleSet?.Rules ?? new List<Rule>();

            lock (_site.SyncRoot)
            {
                var matches = new List<VersionElement>();
                foreach (var versionId in request.VersionIds)
                {
                    var version = _site.GetModelVersion(versionId);
                    matches.AddRange(version.Elements.Where(e => IsVisible(e, rules)).Select(e => new VersionElement(version.Id, e)));
                }
                if (matches.Count == 0)
                {
                    return Task.FromResult(new GridDataSlim());
                }
                var rows = new List<Dictionary<string, string>>();
                AddRows(rows, matches, groupingProperties, 0, "", columns, request.ExpandLevel);
                return Task.FromResult(new GridDataSlim { Rows = rows });
            }
        }

        /// <summary>
        /// The properties of the element named by the first selected row id: one per property
        /// definition of its version.
        /// </summary>
        public Task<Details> GetGridRowProperties(int projectId, DetailsRequest request)
        {
            var rowId = request.SelectedRowIds[0];
            lock (_site.SyncRoot)
            {
                var target = FindElement(request.VersionIds, rowId);
                if (target == null)
                {
                    throw new InvalidOperationException("Row " + rowId + " is not an element of the requested model versions.");
                }
                var details = new Details();
                foreach (var property in _site.GetModelVersion(target.VersionId).Properties)
                {
                    var isNumeric = IsNumeric(property);
                    target.Element.Values.TryGetValue(property.Id, out var value);
                    details.Properties.Add(new DetailsProperty
                    {
                        Name = property.Id,
                        Label = property.Name,
                        Value = value,
                        Mask = isNumeric ? "numeric" : null,
                        IsNumeric = isNumeric,
                    });
                }
                return Task.FromResult(details);
            }
        }

        /// <summary>
        /// Sets every update on every selected element. When any row, property or value is not
        /// acceptable nothing is changed and the message says why.
        /// </summary>
        public DetailsUpdateResult Update(int projectId, DetailsUpdateRequest request)
        {
            lock (_site.SyncRoot)
            {
                var targets = new List<VersionElement>();
                foreach (var rowId in request.SelectedRowIds)
                {
                    var target = FindElement(request.VersionIds, rowId);
                    if (target == null)
                    {
                        return Result("Row " + rowId + " is not an element of the requested model versions; nothing was changed.");
                    }
                    targets.Add(target);
                }

                foreach (var versionId in targets.Select(t => t.VersionId).Distinct())
                {
                    var properties = _site.GetModelVersion(versionId).Properties;
                    foreach (var update in request.Updates)
                    {
                        var property = properties.FirstOrDefault(p => p.Id == update.Key);
                        if (property == null)
                        {
                            return Result("Property " + update.Key + " is unknown; nothing was changed.");
                        }
                        if (property.Source != DetailsProperty.DetailsPropertySources.User && property.Id != "UnitCost")
                        {
                            return Result("Property " + update.Key + " is neither a user property nor UnitCost and cannot be changed; nothing was changed.");
                        }
                        if (IsNumeric(property) && !double.TryParse(update.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                        {
                            return Result("Property " + update.Key + " is numeric and \"" + update.Value + "\" is not a number; nothing was changed.");
                        }
                    }
                }

                foreach (var target in targets)
                {
                    foreach (var update in request.Updates)
                    {
                        target.Element.Values[update.Key] = update.Value;
                    }
                }
                return Result(_appliedMessage);
            }
        }

        private Grouping FindGrouping(int projectId, int? groupingId)
        {
            if (groupingId == null)
            {
                return null;
            }
            var grouping = _site.GetProject(projectId).Views.Select(v => v.Grouping).FirstOrDefault(g => g?.Id == groupingId);
            if (grouping == null)
            {
                throw new InvalidOperationException("Project " + projectId + " has no grouping " + groupingId + ".");
            }
            return grouping;
        }

        /// <summary>
        /// The element with this id in the first of the versions that has one, or null.
        /// </summary>
        private VersionElement FindElement(IEnumerable<int> versionIds, string elementId)
        {
            foreach (var versionId in versionIds)
            {
                var element = _site.GetModelVersion(versionId).Elements.FirstOrDefault(e => e.Id == elementId);
                if (element != null)
                {
                    return new VersionElement(versionId, element);
                }
            }
            return null;
        }

        /// <summary>
        /// Whether the element passes the rules: it satisfies every rule that is not excluded and
        /// none of the excluded ones.
        /// </summary>
        private static bool IsVisible(SiteElement element, IEnumerable<Rule> rules)
        {
            foreach (var rule in rules)
            {
                if (Holds(element, rule) == rule.IsExcluded)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A rule holds when the element's value of its property equals one of its conditions'
        /// values and every constraint holds likewise (an excluded constraint holds when none is
        /// equal).
        /// </summary>
        private static bool Holds(SiteElement element, Rule rule)
        {
            return IsOneOf(element, rule.Property, rule.Conditions)
                && (rule.Constraints ?? new List<Constraint>()).All(c => IsOneOf(element, c.Property, c.Conditions) != c.IsExcluded);
        }

        /// <summary>
        /// Equals is the only operator, so a condition holds when its value equals the element's
        /// value as a string.
        /// </summary>
        private static bool IsOneOf(SiteElement element, string propertyId, IEnumerable<Condition> conditions)
        {
            var value = ValueOf(element, propertyId);
            return (conditions ?? Enumerable.Empty<Condition>()).Any(c => (c.Value ?? "") == value);
        }

        /// <summary>
        /// The element's value of the property; "" when it has none.
        /// </summary>
        private static string ValueOf(SiteElement element, string propertyId)
        {
            return element.Values.TryGetValue(propertyId, out var value) && value != null ? value : "";
        }

        private static bool IsNumeric(Property property)
        {
            return string.Equals(property.Type, "numeric", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adds the rows of one tree level and, up to ExpandLevel, those of the levels under it.
        /// Levels below the grouping's count are groups, the next is items, the last instances.
        /// </summary>
        private static void AddRows(List<Dictionary<string, string>> rows, List<VersionElement> elements, List<string> groupingProperties, int level, string parentPath, List<string> columns, int expandLevel)
        {
            if (level > expandLevel)
            {
                return;
            }
            if (level > groupingProperties.Count)
            {
                foreach (var element in elements)
                {
                    rows.Add(InstanceRow(element, level, columns));
                }
                return;
            }

            var isGroup = level < groupingProperties.Count;
            var propertyId = isGroup ? groupingProperties[level] : _assembleName;
            var branches = elements
                .GroupBy(e => ValueOf(e.Element, propertyId))
                .OrderBy(g => g.Key, StringComparer.Ordinal);
            foreach (var branch in branches)
            {
                var path = parentPath + (isGroup ? "g:" : "i:") + branch.Key;
                var branchElements = branch.ToList();
                rows.Add(SummaryRow(isGroup ? "group" : "item", level, path, branchElements, columns));
                AddRows(rows, branchElements, groupingProperties, level + 1, path + "/", columns, expandLevel);
            }
        }

        /// <summary>
        /// A group or item row: each column holds the value its elements share, or "".
        /// </summary>
        private static Dictionary<string, string> SummaryRow(string rowType, int level, string id, List<VersionElement> elements, List<string> columns)
        {
            var row = new Dictionary<string, string>();
            foreach (var column in columns)
            {
                var values = elements.Select(e => ValueOf(e.Element, column)).Distinct().ToList();
                row[column] = values.Count == 1 ? values[0] : "";
            }
            row["RowType"] = rowType;
            row["tree_level"] = level.ToString(CultureInfo.InvariantCulture);
            row["Id"] = id;
            return row;
        }

        /// <summary>
        /// An instance row: all of the element's values plus the requested columns.
        /// </summary>
        private static Dictionary<string, string> InstanceRow(VersionElement element, int level, List<string> columns)
        {
            var row = new Dictionary<string, string>(element.Element.Values);
            foreach (var column in columns)
            {
                row[column] = ValueOf(element.Element, column);
            }
            row["RowType"] = "instance";
            row["tree_level"] = level.ToString(CultureInfo.InvariantCulture);
            row["Id"] = element.Element.Id;
            row["ModelVersionId"] = element.VersionId.ToString(CultureInfo.InvariantCulture);
            return row;
        }

        private static DetailsUpdateResult Result(string message)
        {
            return new DetailsUpdateResult { Message = message };
        }
    }
}
