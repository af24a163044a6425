/*
 * Reads cash receipt journal lines from a SOAP page service and hands them to the workflow. At
 * validation time, CacheMetadata rejects the activity if no Filter argument is bound. At run time,
 * ExecuteAsync reads the filter, journal name, company, base URL and login arguments, then builds
 * a NetworkCredential. It points a CashReceiptJournals_Service proxy at the company's page URL and
 * calls ReadMultiple. The resulting array is kept in a local and written to JournalLines only in
 * the returned completion delegate.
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
    [LocalizedDisplayName(nameof(Properties.Resources.FindCashRecieptJournalLines_DisplayName))]
    [LocalizedDescription(nameof(Properties.Resources.FindCashRecieptJournalLines_Description))]
    public class FindCashRecieptJournalLines : ContinuableAsyncCodeActivity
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
        /// An array of filter records handed unchanged to ReadMultiple. The argument must be bound,
        /// which CacheMetadata checks.
        /// </summary>
        [LocalizedDisplayName(nameof(Properties.Resources.FindCashRecieptJournalLines_Filter_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.FindCashRecieptJournalLines_Filter_Description))]
        [LocalizedCategory(nameof(Properties.Resources.Input_Category))]
        public InArgument<NavService.CashReceiptJournals.CashReceiptJournals_Filter[]> Filter { get; set; }

        /// <summary>
        /// Receives the array returned by ReadMultiple. It is assigned in the completion delegate,
        /// not during the service call.
        /// </summary>
        [LocalizedDisplayName(nameof(Properties.Resources.FindCashRecieptJournalLines_JournalLines_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.FindCashRecieptJournalLines_JournalLines_Description))]
        [LocalizedCategory(nameof(Properties.Resources.Output_Category))]
        public OutArgument<NavService.CashReceiptJournals.CashReceiptJournals[]> JournalLines { get; set; }



        /// <summary>
        /// Passed as the first argument of ReadMultiple, so it selects which journal is read.
        /// </summary>
        [LocalizedDisplayName(nameof(Properties.Resources.SubmitCashReceiptJournals_JournalName_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.SubmitCashReceiptJournals_JournalName_Description))]
        [LocalizedCategory(nameof(Properties.Resources.Input_Category))]
        [RequiredArgument]
        public InArgument<string> JournalName { get; set; }

        [DisplayName("Company Name")]
        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.Resources.Input_Category))]
        public InArgument<string> CompanyName { get; set; }

        /// <summary>
        /// A single trailing slash is tolerated, because it is stripped before the service path is
        /// appended.
        /// </summary>
        [DisplayName("Base URL")]
        [RequiredArgument]
        [Description("The base url for the Nav host, eg http://10.0.0.1:8047")]
        [LocalizedCategory(nameof(Properties.Resources.Options_Category))]
        public InArgument<string> BaseUrl { get; set; }

        [DisplayName("Username")]
        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.Resources.Authentication_Category))]
        public InArgument<string> Username { get; set; }

        [DisplayName("Domain")]
        [LocalizedCategory(nameof(Properties.Resources.Authentication_Category))]
        public InArgument<string> Domain { get; set; }

        /// <summary>
        /// An alternative to SecurePassword through separate overload groups. When it is non-empty,
        /// it is used instead of SecurePassword.
        /// </summary>
        [DisplayName("Password")]
        [LocalizedCategory(nameof(Properties.Resources.Authentication_Category))]
        [OverloadGroup("Password")]
        public InArgument<string> Password { get; set; }

        [DisplayName("Secure Password")]
        [LocalizedCategory(nameof(Properties.Resources.Authentication_Category))]
        [OverloadGroup("Secure Password")]
        public InArgument<System.Security.SecureString> SecurePassword { get; set; }
        #endregion


        #region Constructors

        public FindCashRecieptJournalLines()
        {
        }

        #endregion


        #region Protected Methods

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            // Checks the argument object, not its run-time value. An unbound Filter adds an error
            // naming "Filter", but a bound expression that yields null at run time is not caught
            // here.
            if (Filter == null) metadata.AddValidationError(string.Format(Properties.Resources.ValidationValue_Error, nameof(Filter)));
            base.CacheMetadata(metadata);
        }

        protected override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Inputs
            var filter = Filter.Get(context);
            string companyName = CompanyName.Get(context);
            // Percent-encodes the company so it fits in one URL path segment: "My Company" becomes
            // "My%20Company". A null value makes EscapeDataString throw.
            companyName = Uri.EscapeDataString(companyName);
            string baseUrl = BaseUrl.Get(context);
            if (baseUrl.EndsWith("/"))
            {
                baseUrl = baseUrl.Substring(0, baseUrl.Length - 1);
            }
            string journalName = JournalName.Get(context);
            string username = Username.Get(context);
            string domain = Domain.Get(context);
            string password = Password.Get(context);
            System.Security.SecureString securePassword = SecurePassword.Get(context);
            // A non-empty plain Password wins. Otherwise the SecureString is converted to plain
            // text through NetworkCredential's Password getter.
            if (String.IsNullOrEmpty(password))
            {
                password = new NetworkCredential("", securePassword).Password;
            }
            NetworkCredential credentials;
            // A null or empty domain gives a two-part credential. Any other value is added as the
            // domain.
            if (String.IsNullOrEmpty(domain))
            {
                credentials = new NetworkCredential(username, password);
            }
            else
            {
                credentials = new NetworkCredential(username, password, domain);
            }

            // A fresh proxy is created for each execution, so no connection state carries over
            // between runs.
            var service = new NavService.CashReceiptJournals.CashReceiptJournals_Service();
            service.Credentials = credentials;
            // With base "<base>" and company "My Company", the endpoint becomes
            // <base>/SOAPODATA/WS/My%20Company/Page/CashReceiptJournals.
            service.Url = $@"{baseUrl}/SOAPODATA/WS/{companyName}/Page/CashReceiptJournals";
            // Blocks until the service answers. The last two arguments are fixed at an empty
            // string and 0 for every call, and no property of this activity changes them.
            var data = service.ReadMultiple(journalName, filter, String.Empty, 0);

            // Outputs
            return (ctx) => {
                // The output is set on the completion context ctx, not on the context captured at
                // the start of ExecuteAsync.
                JournalLines.Set(ctx, data);
            };
        }

        #endregion
    }
}
