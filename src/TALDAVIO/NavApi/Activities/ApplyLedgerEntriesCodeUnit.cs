/*
 * Calls one SOAP codeunit operation from a workflow and returns nothing to it. ExecuteAsync reads
 * the journal template, journal name and line number, builds a NetworkCredential from the
 * authentication arguments, and points an ApplicationID proxy at a URL made from the base URL and
 * the company name. It then calls CallApplyLedgerEntry. Argument values are read from the context
 * inside ExecuteAsync and used only there, so nothing is shared between runs. The result is seen
 * only on the server side.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Localization;
using System.Net;
using NavService;

namespace TALDAVIO.NavApi.Activities
{
    [LocalizedDisplayName(nameof(Properties.Resources.ApplyLedgerEntriesCodeUnit_DisplayName))]
    [LocalizedDescription(nameof(Properties.Resources.ApplyLedgerEntriesCodeUnit_Description))]
    public class ApplyLedgerEntriesCodeUnit : ContinuableAsyncCodeActivity
    {
        #region Properties
        /// <summary>
        /// If set, continue executing the remaining activities even if the current activity has failed.
        /// </summary>
        [LocalizedCategory(nameof(Properties.Resources.Common_Category))]
        [LocalizedDisplayName(nameof(Properties.Resources.ContinueOnError_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.ContinueOnError_Description))]
        public override InArgument<bool> ContinueOnError { get; set; }


        /// <summary>
        /// Required. Its value is percent-encoded and becomes one segment of the service URL, so it
        /// must match the company name the server uses.
        /// </summary>
        [DisplayName("Company Name")]
        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.Resources.Options_Category))]
        public InArgument<string> CompanyName { get; set; }

        [LocalizedDisplayName(nameof(Properties.Resources.SetAppliesToIDCodeUnit_JournalTemplateName_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.SetAppliesToIDCodeUnit_JournalTemplateName_Description))]
        [LocalizedCategory(nameof(Properties.Resources.Input_Category))]
        public InArgument<string> JournalTemplateName { get; set; }

        [LocalizedDisplayName(nameof(Properties.Resources.SetAppliesToIDCodeUnit_JournalName_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.SetAppliesToIDCodeUnit_JournalName_Description))]
        [LocalizedCategory(nameof(Properties.Resources.Input_Category))]
        public InArgument<string> JournalName { get; set; }

        /// <summary>
        /// Int32 argument. If it is left unbound, Get returns 0, and that value is passed to the
        /// service as the line number.
        /// </summary>
        [LocalizedDisplayName(nameof(Properties.Resources.SetAppliesToIDCodeUnit_JournalLineLineNo_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.SetAppliesToIDCodeUnit_JournalLineLineNo_Description))]
        [LocalizedCategory(nameof(Properties.Resources.Input_Category))]
        public InArgument<Int32> JournalLineLineNo { get; set; }

        [LocalizedDisplayName(nameof(Properties.Resources.SetAppliesToIDCodeUnit_Domain_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.SetAppliesToIDCodeUnit_Domain_Description))]
        [LocalizedCategory(nameof(Properties.Resources.Authentication_Category))]
        public InArgument<string> Domain { get; set; }

        /// <summary>
        /// Password and SecurePassword are in separate overload groups, so workflow validation
        /// treats them as alternative ways to supply the secret. At run time a non-empty Password
        /// wins over SecurePassword.
        /// </summary>
        [LocalizedDisplayName(nameof(Properties.Resources.SetAppliesToIDCodeUnit_Password_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.SetAppliesToIDCodeUnit_Password_Description))]
        [LocalizedCategory(nameof(Properties.Resources.Authentication_Category))]
        [OverloadGroup("Password")]
        public InArgument<string> Password { get; set; }

        [LocalizedDisplayName(nameof(Properties.Resources.SetAppliesToIDCodeUnit_SecurePassword_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.SetAppliesToIDCodeUnit_SecurePassword_Description))]
        [LocalizedCategory(nameof(Properties.Resources.Authentication_Category))]
        [OverloadGroup("Secure Password")]
        public InArgument<System.Security.SecureString> SecurePassword { get; set; }

        [LocalizedDisplayName(nameof(Properties.Resources.SetAppliesToIDCodeUnit_Username_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.SetAppliesToIDCodeUnit_Username_Description))]
        [LocalizedCategory(nameof(Properties.Resources.Authentication_Category))]
        public InArgument<string> Username { get; set; }


        /// <summary>
        /// Give this without the service path. A single trailing slash is stripped in ExecuteAsync
        /// before /SOAPODATA/WS is appended.
        /// </summary>
        [LocalizedDisplayName(nameof(Properties.Resources.SetAppliesToIDCodeUnit_BaseURL_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.SetAppliesToIDCodeUnit_BaseURL_Description))]
        [LocalizedCategory(nameof(Properties.Resources.Options_Category))]
        [RequiredArgument]
        public InArgument<String> BaseURL { get; set; }

        #endregion


        #region Constructors

        public ApplyLedgerEntriesCodeUnit()
        {
        }

        #endregion


        #region Protected Methods

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            // Adds no checks of its own. Required arguments are enforced through the
            // RequiredArgument attributes.
            base.CacheMetadata(metadata);
        }

        protected override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            string journalTemplateName = JournalTemplateName.Get(context);
            string journalName = JournalName.Get(context);
            int journalLineLineNo = JournalLineLineNo.Get(context);

            string domain = Domain.Get(context);
            string password = Password.Get(context);
            string username = Username.Get(context);

            string companyName = CompanyName.Get(context);
            // Percent-encodes the company name so it fits in one URL path segment: "My Company"
            // becomes "My%20Company". EscapeDataString throws ArgumentNullException if the value
            // is null.
            companyName = Uri.EscapeDataString(companyName);
            string baseUrl = BaseURL.Get(context);
            // Only one trailing slash is removed, so "<base>/" becomes "<base>" before the path is
            // appended.
            if (baseUrl.EndsWith("/"))
            {
                baseUrl = baseUrl.Substring(0, baseUrl.Length - 1);
            }
            System.Security.SecureString securePassword = SecurePassword.Get(context);
            // A non-empty plain Password takes precedence. Only when it is null or empty is the
            // SecureString read out as plain text through NetworkCredential's Password getter.
            if (String.IsNullOrEmpty(password))
            {
                password = new NetworkCredential("", securePassword).Password;
            }
            NetworkCredential credentials;
            // A null or empty domain gives a credential with user name and password only.
            // Otherwise the domain is added as the third part, as with user "user1" in domain
            // "CORP".
            if(String.IsNullOrEmpty(domain))
            {
                credentials = new NetworkCredential(username, password);
            }
            else
            {
                credentials = new NetworkCredential(username, password, domain);
            }

            // A new proxy is created for each execution, so credentials and URL are never carried
            // from one run to the next.
            NavService.AppliesToId_CodeUnit.ApplicationID service = new NavService.AppliesToId_CodeUnit.ApplicationID();
            service.Credentials = credentials;
            // With base "<base>" and company "My Company", the endpoint becomes
            // <base>/SOAPODATA/WS/My%20Company/Codeunit/ApplicationID.
            service.Url = $@"{baseUrl}/SOAPODATA/WS/{companyName}/Codeunit/ApplicationID";

            // Runs synchronously on the thread executing this method. Any exception it throws
            // propagates out of ExecuteAsync and fails the activity.
            service.CallApplyLedgerEntry(journalTemplateName, journalName, journalLineLineNo);

            // Outputs
            return (ctx) => {
            };
        }

        #endregion
    }
}
