/*
 * Holds one desktop session with the Assemble service: the login parameters, a signed-in
 * AssembleClient, the chosen project and view, that view's properties and columns, and the tree
 * grid built from its grid data. Callers set the login parameters, then a project, then a view.
 * Each setter clears the caches that depend on what it changed, so the next getter fetches again
 * from the service. Getters keep their result in a field and run the fetch under a SemaphoreSlim
 * for that cache. LoadView requests grid data, renames row keys through CleanseRowData, and builds
 * TreeGridNode and TreeGridRow objects level by level.
 */
using Assemble;
using Assemble.Api;
using Assemble.Api.Auth;
using Assemble.Api.Services;
using Assemble.Public.Data.Details;
using Assemble.Public.Data.Grid;
using Assemble.Public.Data.Projects;
using Assemble.Public.Data.Users;
using Assemble.Desktop.Common;
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.Login.Models;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Assemble.Desktop.WpfControl;
using Assemble.Desktop.WpfControl.Models;

namespace Assemble.Desktop.WpfControl.Models
{
    public abstract class AssembleBase : IDisposable
    {
        /// <summary>
        /// Each semaphore starts with a count of 1, so it lets one fetch of its cache run at a
        /// time; the getters check the cached field before they wait.
        /// </summary>
        private SemaphoreSlim _clientSemaphore = new SemaphoreSlim(1);
        private SemaphoreSlim _columnsSemaphore = new SemaphoreSlim(1);
        private SemaphoreSlim _projectsSemaphore = new SemaphoreSlim(1);
        private SemaphoreSlim _viewsSemaphore = new SemaphoreSlim(1);
        private SemaphoreSlim _viewSemaphore = new SemaphoreSlim(1);
        private SemaphoreSlim _userRoleSemaphore = new SemaphoreSlim(1);
        private SemaphoreSlim _propertiesSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Expiry in UTC of the credential behind _client; GetClient builds a new client once 30
        /// seconds or fewer remain before it.
        /// </summary>
        private DateTime _credentialExpirationDateUtc = DateTime.Now.ToUniversalTime();

        private static NLog.Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Numeric source id columns. LoadView puts them before the view's columns and SelectByRule
        /// puts them after, so the rows returned carry these ids beside the view data.
        /// </summary>
        protected static readonly List<FederatedColumn> _sourceIDColumns = new List<FederatedColumn> { new FederatedColumn { Id = _sourceId, Type = "numeric" }, new FederatedColumn { Id = _sourceDocumentId, Type = "numeric" } };

        private const string _rowType = "RowType";
        public ObservableCollection<TreeGridRow> _grid;
        public List<FederatedColumn> _columns;
        public LoginParams _loginParams;
        private AssembleClient _client;
        private IEnumerable<Project> _projects;
        private Project _project;
        private IEnumerable<FederatedView> _views;
        private FederatedView _view;
        private Dictionary<string, List<string>> _propertyValues;
        private UserRole _userRole;
        private const string _sourceId = "SourceId";
        private const string _sourceDocumentId = "SourceDocumentId";
        private const string _colors = "Colors";
        internal const string _treeLevel = "tree_level";
        /// <summary>
        /// Matches an activity property id with one digit after "ActivityID". GetProperties and
        /// CleanseRowData rename a match to _activityId, so "ActivityID3_AssembleProperty" becomes
        /// "ActivityID_AssembleProperty", and they keep the site's own id in _siteActivityId.
        /// </summary>
        internal const string _activityIdRegex = @"ActivityID\d_AssembleProperty";
        internal const string _activityId = "ActivityID_AssembleProperty";
        /// <summary>
        /// Static, so all instances share it; it holds the site-specific activity id seen most
        /// recently.
        /// </summary>
        internal static string _siteActivityId = _activityId;
        private const string _assembleName = "AssembleName";
        private const string _takeOffQuantity = "TakeoffQuantity";
        private const string _takeOffUnitAbbreviation = "TakeoffUnitAbbreviation";
        private const string _group = "group";
        private const string _item = "item";
        private const string _instance = "instance";
        /// <summary>
        /// GetColumns puts these first in every column list, ahead of app and view columns.
        /// </summary>
        private static List<FederatedColumn> _standardGridCoumns = new List<FederatedColumn>
        {
            new FederatedColumn { Id = _assembleName, Type = "string" },
            new FederatedColumn { Id = _takeOffQuantity, Type = "numeric" },
            new FederatedColumn { Id = _takeOffUnitAbbreviation, Type = "string" }
        };
        private List<Property> _properties;

        /// <summary>
        /// A key must be letters, digits, whitespace or the listed punctuation, optionally followed
        /// by up to three colons and word characters; group 1 keeps only the leading name. For
        /// example "Area:Sum" yields "Area", and "Area Total" is kept whole.
        /// </summary>
        private static Regex _assemblePropertyNameRX = new Regex(@"^([\p{L}\d\s\!\@\#\$%\ _\*\(\)\-\/\+]+):{0,3}\w*$");

        public abstract string GetAppName();

        /// <summary>
        /// Filled by LoadView with each instance row under its HoopViewerId; GetProperties(HashSet)
        /// reads it to turn a viewer selection back into a grid row.
        /// </summary>
        internal Dictionary<string, TreeGridRow> HoopsViewerIdToRowDict { get; private set; }
        public AssembleClient Client
        {
            get
            {
                return _client;
            }
        }

        public Project GetProject()
        {
            return _project;
        }

        public FederatedView GetView()
        {
            return _view;
        }

        /// <summary>
        /// Returns the cached list once it is loaded. Any failure while fetching is rethrown as an
        /// AssembleDesktopException with a fixed message, and the finally block releases the
        /// semaphore in both cases.
        /// </summary>
        public async Task<IEnumerable<Project>> GetProjects()
        {
            if (_projects != null) { return _projects; }
            try
            {
                await _projectsSemaphore.WaitAsync();
                _projects = await (await GetClient()).Projects.GetAllAsync();
                return _projects;
            }
            catch (Exception e)
            {
                throw new AssembleDesktopException("Unable to retrieve Projects list for current login");
            }
            finally
            {
                _projectsSemaphore.Release();
            }

        }

        /// <summary>
        /// Fetches the views of the current _project; SetProject clears this cache when the project
        /// changes.
        /// </summary>
        public async Task<IEnumerable<FederatedView>> GetViews()
        {
            if (_views != null) { return _views; }
            try
            {
                await _viewsSemaphore.WaitAsync();
                _views = await (await GetClient()).Projects.GetAllViewsAsync(_project);
                return _views;
            }
            finally
            {
                _viewsSemaphore.Release();
            }
        }

        /// <summary>
        /// Reuses the client while more than 30 seconds remain before the credential expires. A
        /// credential with 31 seconds left is reused, but one with 25 seconds left makes this
        /// method dispose the client and authorize again. Returns null when authorization yields no
        /// credential or an empty email.
        /// </summary>
        protected async Task<AssembleClient> GetClient(bool autoLogin = false)
        {
            //don't use too stale of AssembleClient; renew it if nearly stale
            if (_client != null)
            {
                if (_credentialExpirationDateUtc.Subtract(DateTime.UtcNow).TotalSeconds > 30) { return _client; }
                _client.Dispose();
                _client = null;
            }
            try
            {

                await _clientSemaphore.WaitAsync();
                // Authorizes against the authority found for the site URI, passing the app name
                // from the subclass and the autoLogin flag.
                var userCredential = AssembleCredentials.Authorize(await AssembleCredentials.GetAuthority(_loginParams.URI), GetAppName(), _loginParams.URI, _loginParams.UserName, autoLogin);
                if (userCredential != null && !String.IsNullOrEmpty(userCredential.Email))
                {
                    _credentialExpirationDateUtc = userCredential.ExpirationDateUtc;
                    userCredential.SiteUri = new Uri(_loginParams.URI);
                    // The user name is replaced with the credential's email, so Logout later signs
                    // out under the account that actually signed in.
                    _loginParams.UserName = userCredential.Email;
                    var client = new AssembleClient(userCredential);
                    return _client = client;
                }
                else
                {
                    // Null is returned when authorization yields no credential or no email;
                    // callers then fail on the null.
                    return null;
                }
            }
            finally
            {
                _clientSemaphore.Release();
            }
        }

        /// <summary>
        /// Runs under the client semaphore so it does not overlap an authorization in GetClient. It
        /// returns without doing anything when the login parameters, the URI or the user name are
        /// missing. Otherwise it signs out, clears the user name and drops the client.
        /// </summary>
        public async Task Logout()
        {
            try
            {
                await _clientSemaphore.WaitAsync();
                if (_loginParams == null || string.IsNullOrEmpty(_loginParams.URI) || string.IsNullOrEmpty(_loginParams.UserName)) { return; }
                AssembleCredentials.Logout(await AssembleCredentials.GetAuthority(_loginParams.URI), GetAppName(), _loginParams.URI, _loginParams.UserName);
                _loginParams.UserName = String.Empty;
                _client?.Dispose();
                _client = null;
            }
            finally { _clientSemaphore.Release(); }
        }

        /// <summary>
        /// Same as GetClient, passing autoLogin through; callers get null when no usable credential
        /// results.
        /// </summary>
        public async Task<AssembleClient> Login(bool autoLogin = false)
        {

            return await GetClient(autoLogin);

        }

        /// <summary>
        /// When the new parameters are Equal to the current ones, every cache is kept. Otherwise
        /// every cache, from the client through the user role, is cleared. When _loginParams is
        /// null, the ?? false makes the first call always go ahead.
        /// </summary>
        public void SetLoginParams(LoginParams projectLoginParams)
        {
            if (_loginParams?.Equals(projectLoginParams) ?? false) { return; }

            _loginParams = projectLoginParams;
            if (_client != null) { _client.Dispose(); _client = null; }
            _projects = null;
            _project = null;
            _views = null;
            _view = null;
            _properties = null;
            _propertyValues = null;
            _grid = null;
            _columns = null;
            _userRole = null;

        }

        internal ObservableCollection<TreeGridRow> GetGrid()
        {
            return _grid;
        }

        /// <summary>
        /// Needs a view set by SetView. The properties come from the active version of the view's
        /// first selected model, and First throws when the view has no selected models.
        /// </summary>
        public async Task<List<Property>> GetProperties()
        {
            if (_properties != null) { return _properties; }

            try
            {

                await _propertiesSemaphore.WaitAsync();
                _properties = (await (await GetClient()).ModelVersions.GetPropertiesAsync(GetView().SelectedModels.First().ActiveVersionId)).ToList();
                // The activity property is given the fixed id so that it matches row keys and
                // columns, which CleanseRowData renames in the same way.
                var siteActivityProp = _properties.FirstOrDefault(p => Regex.Match(p.Id, _activityIdRegex).Success);
                if (siteActivityProp != null)
                {
                    _siteActivityId = siteActivityProp.Id;
                    siteActivityProp.Id = Regex.Replace(siteActivityProp.Id, _activityIdRegex, _activityId);
                }
                return _properties;
            }
            finally
            {
                _propertiesSemaphore.Release();
            }
        }

        /// <summary>
        /// The column list is built in full under the semaphore before it is stored, so other
        /// callers see either no cache or the whole list.
        /// </summary>
        internal async Task<List<FederatedColumn>> GetColumns()
        {
            if (_columns != null) { return _columns; }

            try
            {
                await _columnsSemaphore.WaitAsync();
                // Column order is standard columns, then app-specific columns, then view columns.
                // The list is cached only once it is complete.
                var columns = new List<FederatedColumn>(_standardGridCoumns);
                var appCols = GetAppSpecificColumns();
                if (appCols != null) { columns.AddRange(appCols); }

                // View columns are kept only when a model property has the same id, and Colors is
                // always dropped. With view columns Colors, Area and Depth and properties holding
                // only Area, just Area is added.
                var propIds = new HashSet<string>((await GetProperties()).Select(p => p.Id));
                columns.AddRange(GetView().AdditionalColumns.Where(fvc => fvc.Id != _colors && propIds.Contains(fvc.Id)));
                return _columns = columns;
            }
            finally
            {
                _columnsSemaphore.Release();
            }
        }

        /// <summary>
        /// Hook for subclasses; null means there are no extra columns, and both GetColumns and
        /// LoadView check for it.
        /// </summary>
        protected virtual List<FederatedColumn> GetAppSpecificColumns()
        {
            return null;
        }

        /// <summary>
        /// Unlike GetColumns, the request here sends every view column with no property filter,
        /// plus the source id columns and any app columns. ExpandLevel is 1 without a grouping; a
        /// grouping with 2 properties gives 4.
        /// </summary>
        internal async Task<LoadHoopsViewControlParams> LoadView()
        {
            //use both the source id columns and the view columns
            var columns = _sourceIDColumns.Concat(GetView().AdditionalColumns).ToList();
            var appCols = GetAppSpecificColumns();

            if (appCols != null) { columns.AddRange(appCols); }

            var request = new GridDataRequest
            {
                VersionIds = GetView().SelectedModels.Select(x => x.ActiveVersionId).ToList(),
                GroupingId = GetView().TakeoffGroupingId,
                RuleSet = GetView().VisibilityRules,
                AdditionalColumns = columns,
                ExpandLevel = GetView().Grouping == null ? 1 : GetView().Grouping.Properties.Count + 2,
            };

            var gridData = await (await GetClient()).Data.GetGridDataAsync(GetView().ProjectId, request);
            CleanseGridData(gridData);

            List<TreeGridNode> currentNodes = new List<TreeGridNode>();
            var viewObjectIds = new HashSet<AssembleId>();
            // The grid and the viewer-id map are replaced before the rows are read, because
            // GetTreeGrid adds into these new instances.
            _grid = new ObservableCollection<TreeGridRow>();
            HoopsViewerIdToRowDict = new Dictionary<string, TreeGridRow>();
            // Rows must arrive in tree order, because each row is attached to the latest node seen
            // at the level above it.
            foreach (Dictionary<string, string> row in gridData.Rows)
            {
                await GetTreeGrid(currentNodes, row, viewObjectIds);
            }

            // Returns the client, the view and the viewer ids of every instance row, for the
            // viewer control to load.
            return new LoadHoopsViewControlParams(await GetClient(), GetView(), new HashSet<string>(viewObjectIds.Select(voi => voi.HoopViewerId)));
        }

        /// <summary>
        /// currentNodes holds the latest node at each tree level, padded with nulls so that index
        /// treeLevel exists. With rows at levels 0 group, 1 group and 2 instance, the first row
        /// becomes a root in _grid, the second its child, and the instance row a leaf under the
        /// second.
        /// </summary>
        private async Task GetTreeGrid(List<TreeGridNode> currentNodes, Dictionary<string, string> r, HashSet<AssembleId> viewObjectsIds)
        {
            int treeLevel = int.Parse(r[_treeLevel]);
            while (currentNodes.Count < treeLevel + 1)
            {
                currentNodes.Add(null);
            }

            if (r[_rowType] == _group || r[_rowType] == _item)
            {
                if (treeLevel == 0)
                {
                    var rootNode = await CreateTreeGridNode(r, null);
                    currentNodes[treeLevel] = rootNode;
                    _grid.Add(rootNode);
                }
                else
                {
                    var bNode = await CreateTreeGridNode(r, currentNodes[treeLevel - 1]);
                    // A group or item below level 0 is attached to the node at the level above,
                    // then becomes the parent for deeper rows.
                    currentNodes[treeLevel - 1].AddChild(bNode);
                    currentNodes[treeLevel] = bNode;
                }
            }
            else if (r[_rowType] == _instance)
            {
                var gridRow = await CreateTreeGridRow(currentNodes, r, treeLevel);
                currentNodes[treeLevel - 1].AddChild(gridRow);
                viewObjectsIds.Add(new AssembleId(r, GetView()));
                // Dictionary.Add throws ArgumentException if two instance rows share a
                // HoopViewerId.
                HoopsViewerIdToRowDict.Add(gridRow.AssembleId.HoopViewerId, gridRow);
            }
            else
            {
                // Any row type other than group, item or instance stops the whole load.
                throw new AssembleDesktopException("Unexpected rowtype group/item/instance/treelevel combination encountered.");
            }
        }

        /// <summary>
        /// Override point for subclasses; the parent is the current node one level above, and the
        /// columns come from the cached GetColumns.
        /// </summary>
        protected virtual async Task<TreeGridRow> CreateTreeGridRow(List<TreeGridNode> currentNodes, Dictionary<string, string> r, int treeLevel)
        {
            List<FederatedColumn> columns = await GetColumns();
            return new TreeGridRow(r, columns, currentNodes[treeLevel - 1], GetView());

        }

        protected virtual async Task<TreeGridNode> CreateTreeGridNode(Dictionary<string, string> row, TreeGridNode parent)
        {
            List<FederatedColumn> columns = await GetColumns();
            return new TreeGridNode(row, columns, parent);

        }

        /// <summary>
        /// Replaces Rows with cleansed copies; grid data with null Rows is left as it is.
        /// </summary>
        protected void CleanseGridData(GridDataSlim gd)
        {
            if (gd.Rows == null)
            {
                return;
            }
            var cleanRows = new List<Dictionary<string, string>>();
            gd.Rows.ForEach(r => cleanRows.Add(CleanseRowData(r)));
            gd.Rows = cleanRows;
        }

        /// <summary>
        /// Throws on any key the name pattern rejects and strips the colon suffix from the rest. If
        /// two keys reduce to the same name, the later value overwrites the earlier one. Finding an
        /// activity key also updates the shared _siteActivityId.
        /// </summary>
        internal static Dictionary<string, string> CleanseRowData(Dictionary<string, string> row)
        {
            var cleanRow = new Dictionary<string, string>();
            foreach (var kp in row)
            {
                if (!_assemblePropertyNameRX.IsMatch(kp.Key))
                {
                    throw new Exception("Unexpected Assemble Property Name Detected");
                }

                var k = _assemblePropertyNameRX.Replace(kp.Key, "$1");
                if (Regex.Match(k, _activityIdRegex).Success)
                {
                    _siteActivityId = k;
                    k = Regex.Replace(k, _activityIdRegex, _activityId);
                }
                var v = kp.Value;
                cleanRow[k] = v;
            }
            return cleanRow;
        }

        /// <summary>
        /// A null project throws. A project with the same Id keeps every cache; any other project
        /// clears the views, the view and everything derived from them, including the user role.
        /// </summary>
        internal void SetProject(Project proj)
        {
            if (proj == null)
            {
                throw new AssembleDesktopException("Project cannot be null");
            }

            if (_project?.Id == proj.Id) { return; }

            _project = proj;
            _views = null;
            _view = null;
            _properties = null;
            _propertyValues = null;
            _columns = null;
            _grid = null;
            _userRole = null;
        }

        /// <summary>
        /// Fetches the full view by id from the service instead of keeping the object passed in.
        /// Properties, property values, grid and columns are cleared after the semaphore is
        /// released; the user role is kept, since it depends on the project.
        /// </summary>
        internal async Task SetView(FederatedView view)
        {
            if (view == null)
            {
                throw new AssembleDesktopException("View cannot be null");
            }

            try
            {
                await _viewSemaphore.WaitAsync();
                var fv = await (await GetClient()).Views.GetOneAsync(view.Id.ToString());
                _view = fv;
            }
            finally { _viewSemaphore.Release(); }
            _properties = null;
            _propertyValues = null;
            _grid = null;
            _columns = null;

        }

        /// <summary>
        /// A null role is logged at debug level and returned. Because the cache check tests for
        /// null, the next call asks the service again.
        /// </summary>
        private async Task<UserRole> GetUserRole()
        {
            // The role is cached until the project or login changes.
            if (_userRole != null) { return _userRole; }
            try
            {
                await _userRoleSemaphore.WaitAsync();
                _userRole = await (await GetClient()).Projects.GetUserRoleAsync(_project.Id);

                if (_userRole == null)
                {
                    var warningMsg = "Unable to retrieve role for user " + _loginParams?.UserName + " in project " + _project?.ProjectName;
                    _logger.Debug(warningMsg);
                }
                return _userRole;
            }
            finally { _userRoleSemaphore.Release(); }
        }

        /// <summary>
        /// Turns the selected property rows into one rule, then selects by that rule.
        /// </summary>
        internal async Task<HashSet<AssembleId>> SelectByProperties(IEnumerable<PropertyRow> selectedProps)
        {
            var rule = PropertyRow.GetRule(selectedProps);
            return await SelectByRule(rule);
        }

        /// <summary>
        /// Queries grid data filtered only by the given rule, or by the view's visibility rules
        /// when the rule is null. It returns the AssembleIds of the instance rows, or an empty set
        /// when there are no rows.
        /// </summary>
        internal async Task<HashSet<AssembleId>> SelectByRule(Rule rule)
        {
            var rules = GetVisibilityRules(rule);

            var data = await (await GetClient()).Data.GetGridDataAsync(GetView().ProjectId, new GridDataRequest
            {
                VersionIds = GetView().SelectedModels.Select(x => x.ActiveVersionId).ToList(),
                GroupingId = GetView().TakeoffGroupingId,
                RuleSet = new RuleSet { Rules = rules },
                AdditionalColumns = GetView().AdditionalColumns.Concat(_sourceIDColumns).ToList(),
                ExpandLevel = GetView().Grouping == null ? 1 : GetView().Grouping.Properties.Count + 2
            });

            var oids = new HashSet<AssembleId>();
            CleanseGridData(data);
            if (data.Rows != null)
            {
                data.Rows.Where(r => r[_rowType] == _instance).ToList().ForEach(r => oids.Add(new AssembleId(r, GetView())));
            }
            return oids;
        }

        /// <summary>
        /// With no rule, returns a copy of the view's visibility rules; otherwise returns only the
        /// given rule.
        /// </summary>
        protected List<Rule> GetVisibilityRules(Rule rule)
        {
            if (rule == null) {
                return GetView().VisibilityRules.Rules.ToList();
            }
            return new List<Rule>() 
            { 
                rule
            };
        }

        [Obsolete("This method has been deprecated and replaced by GetVisibilityRules(Rule rule). Merging the rules is not necessary because the retrieved list is mapped back to the starting view's list of Ids.")]
        protected List<Rule> CloneRuleWithVisibilityRules(Rule rule)
        {
            var existingRules = GetView().VisibilityRules.Rules;
            var rules = new List<Rule>();
            foreach (var r in existingRules)
            {
                rules.Add(new Rule(r.Property, r.Conditions.Select(c => new Condition(c.Operator, c.Value)).ToArray()) { Constraints = r.Constraints.Select(c => new Constraint(c.Property, c.Conditions.Select(co => new Condition(co.Operator, co.Value)).ToArray()) { Count = c.Count, IsExcluded = c.IsExcluded, PropertyType = c.PropertyType }).ToList(), Count = r.Count, IsExcluded = r.IsExcluded, MergeDisabled = r.MergeDisabled, PropertyType = r.PropertyType, TargetId = r.TargetId, VersionId = r.VersionId });
            }
            if (rule == null) { return rules; }

            var positiveDefinedRule = rules.SingleOrDefault(r => !r.IsExcluded);
            if (positiveDefinedRule != null)
            {
                var rc = new Constraint(rule.Property, rule.Conditions.ToArray()) { PropertyType = rule.PropertyType };
                positiveDefinedRule.Constraints.Add(rc);
                foreach (var c in rule.Constraints)
                {
                    positiveDefinedRule.Constraints.Add(c);
                }
            }
            else
            {
                rules.Add(rule);
            }
            return rules;
        }

        /// <summary>
        /// Uses only the first selected id. It looks that id up in the map built by LoadView, so an
        /// id missing from the map throws KeyNotFoundException. Then it requests details for that
        /// row's version, row id and level.
        /// </summary>
        internal async Task<Details> GetProperties(HashSet<string> viewerSelectedIds)
        {
            var row = HoopsViewerIdToRowDict[viewerSelectedIds.ElementAt(0)];
            var versionIds = new List<int> { (int)row.AssembleId.ModelVersionId };
            var rowIds = new List<string> { row.RowId };
            var rowLevels = new List<int> { row.RowLevel };

            var detailsReqest = new DetailsRequest
            {
                VersionIds = versionIds.ToArray(),
                GroupingId = GetView().Grouping?.Id,
                SelectedRowIds = rowIds,
                SelectedRowLevels = rowLevels,
            };

            return await (await GetClient()).Data.GetGridRowProperties(GetView().ProjectId, detailsReqest);
        }

        /// <summary>
        /// Grants publishing only to the Administrator or Contributor role; a null role gives
        /// false.
        /// </summary>
        internal async Task<bool> IsUserAuthorizedToPublish()
        {
            var role = await GetUserRole();

            return role?.Role == "Administrator" || role?.Role == "Contributor";
        }

        /// <summary>
        /// Returns the distinct values of one property across the view's rows, cached per property
        /// id until a SetView or SetProject call.
        /// </summary>
        internal async Task<IEnumerable<string>> GetPropertyValues(string id)
        {

            if (_propertyValues == null)
            {
                _propertyValues = new Dictionary<string, List<string>>();
            }
            // SetView or SetProject may clear the field while the grid data is awaited.
            var propertyValues = _propertyValues;

            lock (propertyValues)
            {
                if (propertyValues.TryGetValue(id, out var values))
                {
                    return values;
                }
            }

            var columns = new List<FederatedColumn>
            {
                new FederatedColumn
                {
                    Id = id,
                    Type = "string"
                }
            };

            var request = new GridDataRequest
            {
                VersionIds = GetView().SelectedModels.Select(x => x.ActiveVersionId).ToList(),
                GroupingId = GetView().TakeoffGroupingId,
                RuleSet = GetView().VisibilityRules,
                AdditionalColumns = columns,
                ExpandLevel = GetView().Grouping == null ? 1 : GetView().Grouping.Properties.Count + 2
            };

            var grid = await (await GetClient()).Data.GetGridDataAsync(GetView().ProjectId, request);
            CleanseGridData(grid);

            var valueSet = new HashSet<string>();
            // Values are read under the cleansed key, so id must be the renamed form, such as the
            // fixed activity id.
            grid.Rows.ForEach(r => valueSet.Add(r[id]));

            lock (propertyValues)
            {
                return propertyValues[id] = new List<string>(valueSet);
            }
        }

        /// <summary>
        /// Reads the row type column, so a row without that key throws KeyNotFoundException.
        /// </summary>
        protected bool IsInstanceRow(Dictionary<string, string> row)
        {
            return row[_rowType] == _instance;
        }

        #region IDisposable Support

        /// <summary>
        /// Releases the signed-in client and the semaphores.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed client and the semaphores are released, so a call with disposing
            // false does nothing.
            if (disposing)
            {
                _client?.Dispose();
                _clientSemaphore.Dispose();
                _columnsSemaphore.Dispose();
                _projectsSemaphore.Dispose();
                _propertiesSemaphore.Dispose();
                _userRoleSemaphore.Dispose();
                _viewsSemaphore.Dispose();
                _viewSemaphore.Dispose();
            }
        }
        /// <summary>
        /// Standard dispose pattern: releases everything through Dispose(true) and skips
        /// finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }


}
