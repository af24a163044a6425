/*
 * Defines a workflow activity that takes no inputs and outputs a new, empty CashReceiptJournals
 * record. A workflow can fill in its fields and then pass it on, for example to
 * SubmitCashReceiptJournals, which takes a sequence of this type. The only work happens when the
 * delegate returned from ExecuteAsync runs with its context.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Localization;
using TALDAVIO.NavApi.Activities.Properties;

using NavService.CashReceiptJournals;


namespace TALDAVIO.NavApi.Activities
{
  [LocalizedDisplayName(nameof(Resources.CreateCashReceiptJournalsObject_DisplayName))]
  [LocalizedDescription(nameof(Resources.CreateCashReceiptJournalsObject_Description))]
  public class CreateCashReceiptJournalsObject : UiPath.Shared.Activities.ContinuableAsyncCodeActivity
  {
    #region Properties


    /// <summary>
    /// If set, continue executing the remaining activities even if the current activity has failed.
    /// </summary>
    [LocalizedCategory(nameof(Resources.Common_Category))]
    [LocalizedDisplayName(nameof(Resources.ContinueOnError_DisplayName))]
    [LocalizedDescription(nameof(Resources.ContinueOnError_Description))]
    public override InArgument<bool> ContinueOnError { get; set; }

    [LocalizedDisplayName(nameof(Resources.CreateCashReceiptJournalsObject_CashReceiptJournalsObject_DisplayName))]
    [LocalizedDescription(nameof(Resources.CreateCashReceiptJournalsObject_CashReceiptJournalsObject_Description))]
    [LocalizedCategory(nameof(Resources.Output_Category))]
    public OutArgument<CashReceiptJournals> CashReceiptJournalsObject { get; set; }

    #endregion


    #region Constructors

    public CreateCashReceiptJournalsObject()
    {
    }

    #endregion


    #region Protected Methods

    protected override void CacheMetadata(CodeActivityMetadata metadata)
    {
      base.CacheMetadata(metadata);
    }

    /// <summary>
    /// Nothing is awaited here; the method only returns a delegate. The output is set inside that
    /// delegate because OutArgument.Set needs the context it receives. Each run yields a distinct
    /// new object.
    /// </summary>
    protected override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
    {
      // Outputs
      return (ctx) => {
        CashReceiptJournalsObject.Set(ctx, new CashReceiptJournals());
      };
    }

    #endregion
  }
}
