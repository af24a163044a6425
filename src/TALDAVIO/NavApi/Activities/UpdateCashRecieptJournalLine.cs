/*
 * Sends one changed cash receipt journal line back to a SOAP page service. At validation time,
 * CacheMetadata rejects the activity if JournalLine is unbound. At run time, ExecuteAsync reads
 * the line, journal name, company, base URL and login arguments, builds a NetworkCredential, and
 * calls Update on a CashReceiptJournals_Service proxy. The URL and credential steps match those in
 * FindCashRecieptJournalLines, so the same inputs reach the same endpoint. The workflow receives
 * no output.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Localization;
using System.ComponentModel;
using System.Net;
using NavService;

namespace TALDAVIO.NavApi.Activities
{
    [LocalizedDisplayName(nameof(Properties.Resources.UpdateCashRecieptJournalLine_DisplayName))]
    [LocalizedDescription(nameof(Properties.Resources.UpdateCashRecieptJournalLine_Description))]
    public class UpdateCashRecieptJournalLine : ContinuableAsyncCodeActivity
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
        /// The record passed to Update. The argument must be bound, which CacheMetadata checks.
        /// </summary>
        [LocalizedDisplayName(nameof(Properties.Resources.UpdateCashRecieptJournalLine_JournalLine_DisplayName))]
        [LocalizedDescription(nameof(Properties.Resources.UpdateCashRecieptJournalLine_JournalLine_Description))]
        [LocalizedCategory(nameof(Properties.Resources.Input_Category))]
        public InArgument<NavService.CashReceiptJournals.CashReceiptJournals> JournalLine { get; set; }

        /// <summary>
        /// The first argument of Update, naming the journal the line belongs to.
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

        public UpdateCashRecieptJournalLine()
        {
        }

        #endregion


        #region Protected Methods

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            // Checks only that the argument is bound. A bound expression that yields null at run
            // time passes validation.
            if (JournalLine == null) metadata.AddValidationError(string.Format(Properties.Resources.ValidationValue_Error, nameof(JournalLine)));
            base.CacheMetadata(metadata);
        }

        protected override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Inputs
            var journalLine = JournalLine.Get(context);
            string companyName = CompanyName.Get(context);
            // Percent-encodes the company so it fits in one URL path segment: "My Company" becomes
            // "My%20Company". A null value makes EscapeDataString throw.
            companyName = Uri.EscapeDataString(companyName);
            string baseUrl = BaseUrl.Get(context);
            // One trailing slash is removed, so "<base>/" and "<base>" give the same endpoint.
            if (baseUrl.EndsWith("/"))
            {
                baseUrl = baseUrl.Substring(0, baseUrl.Length - 1);
            }
            string journalName = JournalName.Get(context);
            string username = Username.Get(context);
            string domain = Domain.Get(context);
            string password = Password.Get(context);
            System.Security.SecureString securePassword = SecurePassword.Get(context);
            // A non-empty plain Password wins. Only otherwise is the SecureString read out through
            // NetworkCredential's Password getter.
            if (String.IsNullOrEmpty(password))
            {
                password = new NetworkCredential("", securePassword).Password;
            }
            NetworkCredential credentials;
            // A null or empty domain gives a credential without a domain part.
            if (String.IsNullOrEmpty(domain))
            {
                credentials = new NetworkCredential(username, password);
            }
            else
            {
                credentials = new NetworkCredential(username, password, domain);
            }

            // A new proxy is created for each execution, aimed at
            // <base>/SOAPODATA/WS/<company>/Page/CashReceiptJournals.
            var service = new NavService.CashReceiptJournals.CashReceiptJournals_Service();
            service.Credentials = credentials;
            service.Url = $@"{baseUrl}/SOAPODATA/WS/{companyName}/Page/CashReceiptJournals";

            // journalLine is passed by ref, so the proxy can replace the local with the record the
            // service sends back. No output is set, so that record stays inside this method.
            // Exceptions from the call propagate out of ExecuteAsync.
            service.Update(journalName, ref journalLine);


            // Outputs
            return (ctx) => {
                
            };
        }

        #endregion
    }
}
