/*
 * Calls the ApplicationID codeunit web service on a Nav host to run CustomerSetApplicationID for
 * one journal line. It passes the journal template name, journal name, line number, ledger entry
 * number and amount. ExecuteAsync reads every argument, resolves the password from either the
 * plain or the secure input, and builds a NetworkCredential with or without a domain. It then
 * points a generated ApplicationID proxy at a codeunit URL derived from the base URL and the
 * escaped company name. The call blocks until the service answers, and the returned delegate sets
 * nothing, so success is shown only by the absence of an exception.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Localization;
using TALDAVIO.NavApi.Activities.Properties;

using NavService.AppliesToId_CodeUnit;
using System.Security;

using System.Net;


namespace TALDAVIO.NavApi.Activities
{
  [LocalizedDisplayName(nameof(Resources.SetAppliesToIDCodeUnit_DisplayName))]
  [LocalizedDescription(nameof(Resources.SetAppliesToIDCodeUnit_Description))]
  public class SetAppliesToIDCodeUnit : UiPath.Shared.Activities.ContinuableAsyncCodeActivity
  {
    #region Properties


    /// <summary>
    /// If set, continue executing the remaining activities even if the current activity has failed.
    /// </summary>
    [LocalizedCategory(nameof(Resources.Common_Category))]
    [LocalizedDisplayName(nameof(Resources.ContinueOnError_DisplayName))]
    [LocalizedDescription(nameof(Resources.ContinueOnError_Description))]
    public override InArgument<bool> ContinueOnError { get; set; }

    /// <summary>
    /// Required because it forms a path segment of the service URL.
    /// </summary>
    [RequiredArgument]
    [DisplayName("Company Name")]
    [LocalizedCategory(nameof(Resources.Options_Category))]
    public InArgument<String> CompanyName { get; set; }

    /// <summary>
    /// The five Input arguments go to CustomerSetApplicationID in this order: template name,
    /// journal name, line number, ledger entry number, amount.
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.SetAppliesToIDCodeUnit_JournalTemplateName_DisplayName))]
    [LocalizedDescription(nameof(Resources.SetAppliesToIDCodeUnit_JournalTemplateName_Description))]
    [LocalizedCategory(nameof(Resources.Input_Category))]
    public InArgument<String> JournalTemplateName { get; set; }

    [LocalizedDisplayName(nameof(Resources.SetAppliesToIDCodeUnit_JournalName_DisplayName))]
    [LocalizedDescription(nameof(Resources.SetAppliesToIDCodeUnit_JournalName_Description))]
    [LocalizedCategory(nameof(Resources.Input_Category))]
    public InArgument<String> JournalName { get; set; }

    [LocalizedDisplayName(nameof(Resources.SetAppliesToIDCodeUnit_JournalLineLineNo_DisplayName))]
    [LocalizedDescription(nameof(Resources.SetAppliesToIDCodeUnit_JournalLineLineNo_Description))]
    [LocalizedCategory(nameof(Resources.Input_Category))]
    public InArgument<int> JournalLineLineNo { get; set; }

    [LocalizedDisplayName(nameof(Resources.SetAppliesToIDCodeUnit_LedgerEntryNo_DisplayName))]
    [LocalizedDescription(nameof(Resources.SetAppliesToIDCodeUnit_LedgerEntryNo_Description))]
    [LocalizedCategory(nameof(Resources.Input_Category))]
    public InArgument<int> LedgerEntryNo { get; set; }

    [LocalizedDisplayName(nameof(Resources.SetAppliesToIDCodeUnit_Amount_DisplayName))]
    [LocalizedDescription(nameof(Resources.SetAppliesToIDCodeUnit_Amount_Description))]
    [LocalizedCategory(nameof(Resources.Input_Category))]
    public InArgument<decimal> Amount { get; set; }

    [LocalizedDisplayName(nameof(Resources.SetAppliesToIDCodeUnit_Domain_DisplayName))]
    [LocalizedDescription(nameof(Resources.SetAppliesToIDCodeUnit_Domain_Description))]
    [LocalizedCategory(nameof(Resources.Authentication_Category))]
    public InArgument<String> Domain { get; set; }

    /// <summary>
    /// Password and SecurePassword are in different overload groups. At run time a non-empty
    /// Password takes precedence over SecurePassword.
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.SetAppliesToIDCodeUnit_Password_DisplayName))]
    [LocalizedDescription(nameof(Resources.SetAppliesToIDCodeUnit_Password_Description))]
    [LocalizedCategory(nameof(Resources.Authentication_Category))]
    [OverloadGroup("Password")]
    public InArgument<String> Password { get; set; }

    [LocalizedDisplayName(nameof(Resources.SetAppliesToIDCodeUnit_SecurePassword_DisplayName))]
    [LocalizedDescription(nameof(Resources.SetAppliesToIDCodeUnit_SecurePassword_Description))]
    [LocalizedCategory(nameof(Resources.Authentication_Category))]
    [OverloadGroup("Secure Password")]
    public InArgument<SecureString> SecurePassword { get; set; }

    [LocalizedDisplayName(nameof(Resources.SetAppliesToIDCodeUnit_Username_DisplayName))]
    [LocalizedDescription(nameof(Resources.SetAppliesToIDCodeUnit_Username_Description))]
    [LocalizedCategory(nameof(Resources.Authentication_Category))]
    public InArgument<String> Username { get; set; }

    [LocalizedDisplayName(nameof(Resources.SetAppliesToIDCodeUnit_BaseURL_DisplayName))]
    [LocalizedDescription(nameof(Resources.SetAppliesToIDCodeUnit_BaseURL_Description))]
    [LocalizedCategory(nameof(Resources.Options_Category))]
    [RequiredArgument]
    public InArgument<String> BaseURL { get; set; }

    #endregion


    #region Constructors

    public SetAppliesToIDCodeUnit()
    {
    }

    #endregion


    #region Protected Methods

    protected override void CacheMetadata(CodeActivityMetadata metadata)
    {
      base.CacheMetadata(metadata);
    }

    /// <summary>
    /// All inputs are read from the context before any network work starts. The service call
    /// happens here rather than in the returned delegate.
    /// </summary>
    protected override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
    {
      // Inputs
      var journalTemplateName = JournalTemplateName.Get(context);
      var journalName = JournalName.Get(context);
      var journalLineLineNo = JournalLineLineNo.Get(context);
      var ledgerEntryNo = LedgerEntryNo.Get(context);
      var amount = Amount.Get(context);
      var domain = Domain.Get(context);
      var password = Password.Get(context);
      var securePassword = SecurePassword.Get(context);
      var username = Username.Get(context);
      // Company names are percent-escaped for the URL path, so "A&B Ltd" becomes "A%26B%20Ltd".
      var companyName = CompanyName.Get(context);          companyName = Uri.EscapeDataString(companyName);
      // Trims a single trailing slash so "/SOAPODATA" joins without a doubled separator.
      var baseUrl = BaseURL.Get(context); if (baseUrl.EndsWith("/")) { baseUrl = baseUrl.Substring(0, baseUrl.Length - 1); }
      // Falls back to the SecureString only when the plain password is null or empty;
      // NetworkCredential is used just to read it out as a string.
      if (string.IsNullOrEmpty(password))
      {
          password = new NetworkCredential("", securePassword).Password;
      }

      NetworkCredential networkCredential;
      // Null and empty domains are treated alike and produce a credential without a domain part.
      if (string.IsNullOrEmpty(domain))
      {
          networkCredential = new NetworkCredential(username, password);
      }
      else
      {
          networkCredential = new NetworkCredential(username, password, domain);
      }
      ApplicationID service = new ApplicationID
      {
          Credentials = networkCredential,
          Url = baseUrl +
                "/SOAPODATA/WS/" +
                companyName +
                "/Codeunit/ApplicationID"
      };
      // A blocking SOAP call that does not observe the cancellation token; failures surface as
      // exceptions from ExecuteAsync.
      service.CustomerSetApplicationID(journalTemplateName, journalName, journalLineLineNo, ledgerEntryNo, amount);

      // Outputs
      return (ctx) => {
      };
    }

    #endregion
  }
}
