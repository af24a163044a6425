/*
 * Reads records from the Items_iOS page web service of a Nav host and outputs them as an Items_iOS
 * array. ExecuteAsync first gathers the arguments and builds a NetworkCredential from the
 * username, a plain or secure password and an optional domain. It then points a generated
 * Items_iOS_Service proxy at a URL built from the base URL and the escaped company name, and makes
 * one blocking ReadMultiple call. The returned delegate writes the array to the Items output.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Localization;
using TALDAVIO.NavApi.Activities.Properties;

using NavService.ItemsIOS_CodeUnit;

using System.Security;
using System.Net;



namespace TALDAVIO.NavApi.Activities
{
  [LocalizedDisplayName(nameof(Resources.GetItemIOSItems_DisplayName))]
  [LocalizedDescription(nameof(Resources.GetItemIOSItems_Description))]
  public class GetItemIOSItems : UiPath.Shared.Activities.ContinuableAsyncCodeActivity
  {
    #region Properties


    /// <summary>
    /// If set, continue executing the remaining activities even if the current activity has failed.
    /// </summary>
    [LocalizedCategory(nameof(Resources.Common_Category))]
    [LocalizedDisplayName(nameof(Resources.ContinueOnError_DisplayName))]
    [LocalizedDescription(nameof(Resources.ContinueOnError_Description))]
    public override InArgument<bool> ContinueOnError { get; set; }

    [LocalizedDisplayName(nameof(Resources.GetItemIOSItems_Domain_DisplayName))]
    [LocalizedDescription(nameof(Resources.GetItemIOSItems_Domain_Description))]
    [LocalizedCategory(nameof(Resources.Authentication_Category))]
    public InArgument<String> Domain { get; set; }

    [LocalizedDisplayName(nameof(Resources.GetItemIOSItems_Username_DisplayName))]
    [LocalizedDescription(nameof(Resources.GetItemIOSItems_Username_Description))]
    [LocalizedCategory(nameof(Resources.Authentication_Category))]
    public InArgument<String> Username { get; set; }

    /// <summary>
    /// Password and SecurePassword sit in separate overload groups, so the designer expects one of
    /// the two to be set. At run time a non-empty Password wins.
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.GetItemIOSItems_Password_DisplayName))]
    [LocalizedDescription(nameof(Resources.GetItemIOSItems_Password_Description))]
    [LocalizedCategory(nameof(Resources.Authentication_Category))]
    [OverloadGroup("Password")]
    public InArgument<String> Password { get; set; }

    [DisplayName("Secure Password")]
    [LocalizedCategory(nameof(Resources.Authentication_Category))]
    [OverloadGroup("Secure Password")]
    public InArgument<SecureString> SecurePassword { get; set; }

    [LocalizedDisplayName(nameof(Resources.GetItemIOSItems_BaseURL_DisplayName))]
    [LocalizedDescription(nameof(Resources.GetItemIOSItems_BaseURL_Description))]
    [LocalizedCategory(nameof(Resources.Options_Category))]
    [RequiredArgument]
    public InArgument<String> BaseURL { get; set; }

    [LocalizedCategory(nameof(Resources.Options_Category))]
    [RequiredArgument]
    [DisplayName("Company Name")]
    public InArgument<String> CompanyName { get; set; }

    [LocalizedDisplayName(nameof(Resources.GetItemIOSItems_Items_DisplayName))]
    [LocalizedDescription(nameof(Resources.GetItemIOSItems_Items_Description))]
    [LocalizedCategory(nameof(Resources.Output_Category))]
    public OutArgument<Items_iOS[]> Items { get; set; }

    #endregion


    #region Constructors

    public GetItemIOSItems()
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
      var domain = Domain.Get(context);
      var username = Username.Get(context);
      var password = Password.Get(context);
      // Escaping keeps spaces and reserved characters from breaking the URL path; for example, a
      // company named "My Co" becomes "My%20Co".
      var companyName = CompanyName.Get(context);          companyName = Uri.EscapeDataString(companyName);
      var baseUrl = BaseURL.Get(context); if (baseUrl.EndsWith("/")) { baseUrl = baseUrl.Substring(0, baseUrl.Length - 1); }
      var securePassword = SecurePassword.Get(context);
      // When Password is null or empty, the SecureString is unwrapped into a plain string through
      // NetworkCredential, so both inputs feed the same credential code.
      if (string.IsNullOrEmpty(password))
      {
          password = new NetworkCredential("", securePassword).Password;
      }

      NetworkCredential networkCredential;
      // An empty or missing domain uses the two-argument constructor, which leaves the
      // credential's Domain empty.
      if (string.IsNullOrEmpty(domain))
      {
          networkCredential = new NetworkCredential(username, password);
      }
      else
      {
          networkCredential = new NetworkCredential(username, password, domain);
      }
      Items_iOS_Service service = new Items_iOS_Service
      {
          Credentials = networkCredential,
          Url = baseUrl +
                "/SOAPODATA/WS/" +
                companyName +
                "/Page/Items_iOS"
      };
      // Runs synchronously on the calling thread without consulting the cancellation token. Any
      // service or authentication fault propagates out of ExecuteAsync.
      Items_iOS[] data = service.ReadMultiple(null, "", 0);

      // Outputs
      return (ctx) => {
        Items.Set(ctx, data);
      };
    }

    #endregion
  }
}
