/*
 * Sends a batch of CashReceiptJournals records to the CashReceiptJournals page web service of a
 * Nav host, in one CreateMultiple call under the given journal name. The records can be produced
 * by CreateCashReceiptJournalsObject and filled in by the workflow. ExecuteAsync resolves the
 * credential the same way as the other service activities and builds the page URL from the base
 * URL and the escaped company name. It then sends the whole array and produces no output.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Localization;
using TALDAVIO.NavApi.Activities.Properties;

using NavService.CashReceiptJournals;
using System.Security;
using System.Net;

using System.Collections.Generic;

namespace TALDAVIO.NavApi.Activities
{
  [LocalizedDisplayName(nameof(Resources.SubmitCashReceiptJournals_DisplayName))]
  [LocalizedDescription(nameof(Resources.SubmitCashReceiptJournals_Description))]
  public class SubmitCashReceiptJournals : UiPath.Shared.Activities.ContinuableAsyncCodeActivity
  {
    #region Properties


    /// <summary>
    /// If set, continue executing the remaining activities even if the current activity has failed.
    /// </summary>
    [LocalizedCategory(nameof(Resources.Common_Category))]
    [LocalizedDisplayName(nameof(Resources.ContinueOnError_DisplayName))]
    [LocalizedDescription(nameof(Resources.ContinueOnError_Description))]
    public override InArgument<bool> ContinueOnError { get; set; }

    [LocalizedDisplayName(nameof(Resources.SubmitCashReceiptJournals_CashReceiptJournals_DisplayName))]
    [LocalizedDescription(nameof(Resources.SubmitCashReceiptJournals_CashReceiptJournals_Description))]
    [LocalizedCategory(nameof(Resources.Input_Category))]
    [RequiredArgument]
    public InArgument<IEnumerable<CashReceiptJournals>> CashReceiptJournals { get; set; }

    [LocalizedDisplayName(nameof(Resources.SubmitCashReceiptJournals_JournalName_DisplayName))]
    [LocalizedDescription(nameof(Resources.SubmitCashReceiptJournals_JournalName_Description))]
    [LocalizedCategory(nameof(Resources.Input_Category))]
    [RequiredArgument]
    public InArgument<String> JournalName { get; set; }

    [RequiredArgument]
    [DisplayName("Company Name")]
    [LocalizedCategory(nameof(Resources.Input_Category))]
    public InArgument<String> CompanyName { get; set; }

    /// <summary>
    /// A trailing slash is allowed here, because ExecuteAsync strips one before appending the
    /// service path.
    /// </summary>
    [RequiredArgument]
    [DisplayName("Base URL")]
    [Description("The base url for the Nav host, eg http://10.0.0.1:8047")]
    [LocalizedCategory(nameof(Resources.Options_Category))]
    public InArgument<String> BaseUrl { get; set; }

    /// <summary>
    /// Username is required, while Domain is optional and Password or SecurePassword supplies the
    /// secret.
    /// </summary>
    [RequiredArgument]
    [DisplayName("Username")]
    [LocalizedCategory(nameof(Resources.Authentication_Category))]
    public InArgument<String> Username { get; set; }

    [LocalizedCategory(nameof(Resources.Authentication_Category))]
    [DisplayName("Domain")]
    public InArgument<String> Domain { get; set; }

    [LocalizedCategory(nameof(Resources.Authentication_Category))]
    [DisplayName("Password")]
    [OverloadGroup("Password")]
    public InArgument<String> Password { get; set; }

    [LocalizedCategory(nameof(Resources.Authentication_Category))]
    [DisplayName("Secure Password")]
    [OverloadGroup("Secure Password")]
    public InArgument<SecureString> SecurePassword { get; set; }

    #endregion


    #region Constructors

    public SubmitCashReceiptJournals()
    {
    }

    #endregion


    #region Protected Methods

    protected override void CacheMetadata(CodeActivityMetadata metadata)
    {
      base.CacheMetadata(metadata);
    }

    protected override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
    {
      // Inputs
      var companyName = CompanyName.Get(context);          companyName = Uri.EscapeDataString(companyName);
      var baseUrl = BaseUrl.Get(context); if (baseUrl.EndsWith("/")) { baseUrl = baseUrl.Substring(0, baseUrl.Length - 1); }
      // Materialised into an array because CreateMultiple takes the records as a ref array. An
      // empty input still makes the call, with zero records.
      var cashReceiptJournals = CashReceiptJournals.Get(context).ToArray();
      var journalName = JournalName.Get(context);
      var username = Username.Get(context);
      var domain = Domain.Get(context);
      var password = Password.Get(context);
      var securePassword = SecurePassword.Get(context);
      // A non-empty plain password takes precedence; otherwise the SecureString is converted to a
      // string through NetworkCredential.
      if (string.IsNullOrEmpty(password))
      {
          password = new NetworkCredential("", securePassword).Password;
      }

      NetworkCredential networkCredential;
      // The domain is applied only when it is non-empty.
      if (string.IsNullOrEmpty(domain))
      {
          networkCredential = new NetworkCredential(username, password);
      }
      else
      {
          networkCredential = new NetworkCredential(username, password, domain);
      }
      CashReceiptJournals_Service service = new CashReceiptJournals_Service
      {
          Credentials = networkCredential,
          Url = baseUrl +
                "/SOAPODATA/WS/" +
                companyName +
                "/Page/CashReceiptJournals"
      };
      // The whole batch goes out in one blocking request under journalName. The call does not
      // watch the cancellation token, and any SOAP fault propagates.
      service.CreateMultiple(journalName, ref cashReceiptJournals);

      // Outputs
      return (ctx) => {
      };
    }

    #endregion
  }
}
