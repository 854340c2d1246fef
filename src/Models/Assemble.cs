/*
 * Runs calculated properties against the project grid. For each property it turns the filters into
 * visibility rules and requests grid data with the referenced properties as extra columns. It then
 * evaluates the calculation for each instance row with CalcQuickBase, groups rows that receive the
 * same update, and sends those groups in parallel as update requests. Failure flags from all
 * properties are collected and raised as one ClassEditorException at the end.
 */
using Assemble.Api;
using Assemble.Desktop.Common;
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.WpfControl.Models;
using Assemble.Public.Data;
using Assemble.Public.Data.Grid;
using ClassEditor.ViewModels;
using NLog;
using Syncfusion.Calculate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ClassEditor.Models
{
    class Assemble : AssembleBase
    {
        readonly static Logger _logger = LogManager.GetCurrentClassLogger();
        const string _appName = "class-editor";

        public override string GetAppName() => _appName;
        /// <summary>
        /// Wraps the single property in a list, so a failed update surfaces as the same
        /// ClassEditorException as a full run.
        /// </summary>
        internal async Task CalculateFilter(CalculatedProperty calcProp, CancellationToken cancellationToken)
        {
            await Calculate(new List<CalculatedProperty>() { calcProp }, cancellationToken);
        }

        /// <summary>
        /// Properties run one after another, and the error flags are ORed. Every property is
        /// therefore processed before the single exception is thrown. Cancellation and
        /// invalid-calculation exceptions stop the loop at once.
        /// </summary>
        internal async Task Calculate(List<CalculatedProperty> calcProps, CancellationToken cancellationToken)
        {
            var errorsOccurred = false;
            foreach (var calcProp in calcProps)
            {
                errorsOccurred |= await Calculate(calcProp, cancellationToken);
            }
            if (errorsOccurred)
            {
                throw new ClassEditorException("Errors occured during Calculation, please see log file for details.");
            }
        }

        /// <summary>
        /// Returns true when at least one batched update reported a failure. A null Rows result
        /// returns false and is only logged.
        /// </summary>
        internal async Task<bool> Calculate(CalculatedProperty calcProp, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
            var visibilityRules = GetVisibilityRules(calcProp.GetRule());
            var additionalColumns = new List<FederatedColumn>();
            var properties = await GetProperties();
            var isNumeric = false;

            // If the target property is not found, isNumeric stays false, and results go through
            // the text formatting path in CreateUpdate.
            var property = properties.FirstOrDefault(pr => pr.Id == calcProp.UpdatePropertyId);
            if (property != null)
            {
                isNumeric = property.Type.Equals("numeric", StringComparison.InvariantCultureIgnoreCase);
            }

            var calcPropIds = ClassEditor.ViewModels.UserControlCalcPropVM.GetPropertiesFromCalculation(calcProp.Calculation);

            foreach (var propId in calcPropIds)
            {
                // SingleOrDefault throws if two properties share the id. A missing id aborts the
                // whole run. Each referenced property becomes an extra column, so its value is
                // present in the returned rows.
                var source = properties.SingleOrDefault(p => { return p.Id == propId; });
                if (source == null)
                {
                    throw new ClassEditorException($"Calculation {propId} is invalid.");
                }
                additionalColumns.Add(new FederatedColumn { Id = source.Id, Type = source.Type });
            }

            // ExpandLevel is 1 without a grouping; otherwise it is the grouping's property count
            // plus 2. A grouping of two properties, for example, gives 4.
            var dataRequest = new GridDataRequest
            {
                VersionIds = GetView().SelectedModels.Select(x => x.ActiveVersionId).ToList(),
                GroupingId = GetView().TakeoffGroupingId,
                RuleSet = new RuleSet { Rules = visibilityRules },
                AdditionalColumns = additionalColumns,
                ExpandLevel = GetView().Grouping == null ? 1 : GetView().Grouping.Properties.Count + 2,
            };

            // Get Grid Data
            var gridData = await (await GetClient()).Data.GetGridDataAsync(GetView().ProjectId, dataRequest);
            if (gridData.Rows == null)
            {
                _logger.Debug("The following Calculated Property filter returned no results:");
                _logger.Debug(calcProp);
                return false;
            }

            // Remove anonymous properties and rename Id's.
            CleanseGridData(gridData);

            // Create Update obkjects.
            var updates = new Dictionary<AssembleUpdate, List<UpdateIdParams>>();
            // One CalcQuickBase instance is reused for all rows. CreateUpdate overwrites each
            // referenced key for the current row before computing.
            var cqb = new CalcQuickBase { AutoCalc = true };
            foreach (var row in gridData.Rows)
            {
                if (IsInstanceRow(row) == false) continue;

                var update = CreateUpdate(calcProp.Calculation, calcPropIds, row, cqb, calcProp.UpdatePropertyId, isNumeric);
                var uip = new UpdateIdParams(row);

                // The update itself is the dictionary key, so rows whose updates compare equal are
                // sent together in one request.
                if (updates.ContainsKey(update))
                {
                    updates[update].Add(uip);
                }
                else
                {
                    updates.Add(update, new List<UpdateIdParams> { uip });
                }
            }

            // Send Updates.
            var errorsOccurred = false;
            var client = await GetClient();

            // At most ten requests run at once. The token in the options also lets
            // Parallel.ForEach stop and throw OperationCanceledException.
            var parallelOptions = new ParallelOptions() { MaxDegreeOfParallelism = 10, CancellationToken = cancellationToken };
            Parallel.ForEach(updates, parallelOptions, update =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                var updateResult = Task.Run(() =>
                {
                    var detailsUpdateRequest = new global::Assemble.Public.Data.Details.DetailsUpdateRequest
                    {
                        // Row ids and levels come from the same batch in the same order, so they
                        // stay paired by index. Version ids are deduplicated by the HashSet.
                        SelectedRowIds = update.Value.Select(uip => uip.RowId).ToList(),
                        SelectedRowLevels = update.Value.Select(uip => uip.RowLevel).ToList(),
                        VersionIds = new HashSet<int>(update.Value.Select(uip => (int)uip.ModelVersionId)),
                        VisibilityRuleSet = GetView().VisibilityRules,
                        Updates = update.Key.Updates,
                        GroupingId = GetView().Grouping?.Id,
                    };

                    return client.Data.Update(GetProject().Id, detailsUpdateRequest);
                }).Result;
                // Success is judged only by this exact message text; any other message marks the
                // run as failed.
                if (updateResult.Message != "Your changed data has been applied.")
                {
                    errorsOccurred = true;
                    // The lock keeps the three log entries of one failed update together when
                    // several parallel updates fail.
                    Monitor.Enter(_logger);
                    try
                    {
                        _logger.Error("The following Update failed:");
                        _logger.Error(update.Key);
                        _logger.Error(update.Value);
                    }
                    finally
                    {
                        Monitor.Exit(_logger);
                    }
                }
            });
            return errorsOccurred;
        }
        /// <summary>
        /// Builds the value written to updatePropId for one row. The row must contain each
        /// referenced property as a key, or the indexer throws KeyNotFoundException. An empty value
        /// stops early: a reference "Width" with no value yields "Width undefined", and nothing is
        /// computed.
        /// </summary>
        AssembleUpdate CreateUpdate(string calculation, List<string> calcProps, Dictionary<string, string> row, CalcQuickBase cqb, string updatePropId, bool isNumeric)
        {
            var update = new AssembleUpdate();
            foreach (var calcProp in calcProps)
            {
                if (string.IsNullOrEmpty(row[calcProp]))
                {
                    update.Add(updatePropId, calcProp + " undefined");
                    return update;
                }
                cqb[calcProp] = row[calcProp];
            }

            // A parse or compute exception does not fail the row; its message is written as the
            // property value instead.
            try
            {
                var val = cqb.ParseAndCompute(calculation);
                if (isNumeric)
                {
                    update.Add(updatePropId, val);
                }
                else
                {
                    // Whole numbers are kept as they are; other decimals use "F", so 2.5 becomes
                    // "2.50" under a culture with two default decimals; other text is kept as it is.
                    if (int.TryParse(val, out int intVal))
                    {
                        update.Add(updatePropId, intVal.ToString());
                    }
                    else if (decimal.TryParse(val, out decimal decimalVal))
                    {
                        update.Add(updatePropId, decimalVal.ToString("F"));
                    }
                    else
                    {
                        update.Add(updatePropId, val);
                    }
                }
            }
            catch (Exception ex)
            {
                update.Add(updatePropId, ex.Message);
            }
            return update;
        }
    }
}
