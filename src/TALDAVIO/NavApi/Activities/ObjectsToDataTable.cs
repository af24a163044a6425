/*
 * Flattens a sequence of objects into a DataTable through reflection. Each public property without
 * index parameters becomes a column, and each object becomes one row. Columns come only from the
 * first object's runtime type, and every row is filled by matching property names to those
 * columns, so the objects are expected to share that property set. The delegate that ExecuteAsync
 * returns writes the finished table to OutputDataTable.
 */
using System;
using System.Activities;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Localization;
using TALDAVIO.NavApi.Activities.Properties;


namespace TALDAVIO.NavApi.Activities
{
  [LocalizedDisplayName(nameof(Resources.ObjectsToDataTable_DisplayName))]
  [LocalizedDescription(nameof(Resources.ObjectsToDataTable_Description))]
  public class ObjectsToDataTable : UiPath.Shared.Activities.ContinuableAsyncCodeActivity
  {
    #region Properties


    /// <summary>
    /// If set, continue executing the remaining activities even if the current activity has failed.
    /// </summary>
    [LocalizedCategory(nameof(Resources.Common_Category))]
    [LocalizedDisplayName(nameof(Resources.ContinueOnError_DisplayName))]
    [LocalizedDescription(nameof(Resources.ContinueOnError_Description))]
    public override InArgument<bool> ContinueOnError { get; set; }

    [LocalizedDisplayName(nameof(Resources.ObjectsToDataTable_Objects_DisplayName))]
    [LocalizedDescription(nameof(Resources.ObjectsToDataTable_Objects_Description))]
    [LocalizedCategory(nameof(Resources.Input_Category))]
    public InArgument<IEnumerable<object>> Objects { get; set; }

    [LocalizedDisplayName(nameof(Resources.ObjectsToDataTable_OutputDataTable_DisplayName))]
    [LocalizedDescription(nameof(Resources.ObjectsToDataTable_OutputDataTable_Description))]
    [LocalizedCategory(nameof(Resources.Output_Category))]
    public OutArgument<DataTable> OutputDataTable { get; set; }

    #endregion


    #region Constructors

    public ObjectsToDataTable()
    {
    }

    #endregion


    #region Protected Methods

    protected override void CacheMetadata(CodeActivityMetadata metadata)
    {
      // Flags the activity in the designer when no Objects argument is bound, before the base
      // metadata is gathered.
      if (Objects == null) metadata.AddValidationError(string.Format(Resources.ValidationValue_Error, nameof(Objects)));

      base.CacheMetadata(metadata);
    }

    protected override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
    {
      // Inputs
      var objects = Objects.Get(context).ToArray();
      var dt = new DataTable();

      // An empty input yields a table with no columns and no rows.
      if (objects.Length > 0)
      {
        foreach (var prop in objects[0].GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
        {
          // A Nullable<T> property type is not accepted as a DataColumn type, so its underlying type
          // is used; a null value is stored as DBNull below.
          dt.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
        }
      }

      foreach (var o in objects)
      {
        var row = dt.NewRow();

        foreach (var prop in o.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
        {
          // A property with no matching column makes this indexer throw, and a null value is
          // stored as DBNull. A null element in the input throws earlier, at GetType.
          row[prop.Name] = prop.GetValue(o) ?? DBNull.Value;
        }

        dt.Rows.Add(row);
      }

      // Outputs
      return (ctx) => {
        OutputDataTable.Set(ctx, dt);
      };
    }

    #endregion
  }
}
