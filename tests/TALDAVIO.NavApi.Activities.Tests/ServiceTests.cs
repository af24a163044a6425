/*
 * Service activities run against a NAV server started on a background thread at a free loopback
 * port. Server starts it once, lazily, and every test shares it, so each test writes to its own
 * journal name to keep its lines apart from the others. Connect fills the connection arguments by
 * reflection, Submit creates lines and posts them, and Find reads them back. The credentials test
 * starts a second server that requires a domain.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Web.Services.Protocols;
using NavService.CashReceiptJournals;
using NavService.ItemsIOS_CodeUnit;
using Xunit;

namespace TALDAVIO.NavApi.Activities.Tests
{
    /// <summary>
    /// The service jobs against the stand-in NAV server (stubs/NavServer) on 127.0.0.1. Its company
    /// name holds a space and a '#', so every call here also tests the escaped company segment.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// The credentials the server accepts; a wrong password in the last credentials test is
        /// refused with a WebException.
        /// </summary>
        private const string Company = "My Company #1", User = "robot", Password = "secret";
        /// <summary>
        /// The first test to read Value starts the server; later tests reuse it, so journal data
        /// persists across tests.
        /// </summary>
        private static readonly Lazy<string> Server = new Lazy<string>(() => Start(null));

        /// <summary>A port on 127.0.0.1 that nothing listens on now.</summary>
        internal static int FreePort()
        {
            // Port 0 lets the OS choose a free port; stopping the listener releases it so a server
            // can bind to it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string Start(string domain)
        {
            var port = FreePort();
            // A background thread does not keep the test process alive once the tests finish.
            new Thread(new NavServer.Server(port, Company, User, Password, domain).Run) { IsBackground = true }.Start();
            // The URL has no trailing slash; the last test adds one.
            return $"http://127.0.0.1:{port}";
        }

        /// <summary>Sets the connection arguments of any of the service activities.</summary>
        private static T Connect<T>(T activity, string password = Password, string domain = null, string baseUrl = null) where T : Activity
        {
            // Activities spell the property BaseURL or BaseUrl, hence the case-insensitive lookup
            // in Set.
            Set(activity, "BaseUrl", baseUrl ?? Server.Value);
            Set(activity, "CompanyName", Company);
            Set(activity, "Username", User);
            Set(activity, "Password", password);
            // A null domain still binds an InArgument<string> holding null, so the argument is
            // never left unset.
            Set(activity, "Domain", domain);
            return activity;
        }

        private static void Set(object activity, string name, object value)
        {
            var property = activity.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            // Calls the InArgument<T>(T) constructor with the value as its constant.
            property.SetValue(activity, Activator.CreateInstance(property.PropertyType, value));
        }

        private static void Submit(string journal, params string[] documentAndAccount)
        {
            var lines = documentAndAccount.Select(d =>
            {
                // Each line starts empty from the create activity; "D1;10000" gives Document_No D1
                // and Account_No 10000.
                var line = (CashReceiptJournals)WorkflowInvoker.Invoke(new CreateCashReceiptJournalsObject())["CashReceiptJournalsObject"];
                line.Document_No = d.Split(';')[0];
                line.Account_No = d.Split(';')[1];
                line.Amount = -100m;
                // Under the XmlSerializer Specified pattern, Amount is sent only when
                // AmountSpecified is true.
                line.AmountSpecified = true;
                return line;
            }).ToList();
            WorkflowInvoker.Invoke(Connect(new SubmitCashReceiptJournals
            {
                JournalName = new InArgument<string>(journal),
                CashReceiptJournals = new InArgument<IEnumerable<CashReceiptJournals>>(lines),
            }));
        }

        /// <summary>
        /// With no filters, Find returns every line of the journal.
        /// </summary>
        private static CashReceiptJournals[] Find(string journal, params CashReceiptJournals_Filter[] filter) =>
            (CashReceiptJournals[])WorkflowInvoker.Invoke(Connect(new FindCashRecieptJournalLines
            {
                JournalName = new InArgument<string>(journal),
                Filter = new InArgument<CashReceiptJournals_Filter[]>(filter),
            }))["JournalLines"];

        [Fact]
        public void Submitted_lines_are_found_in_their_journal()
        {
            Submit("SUBMIT", "D1;10000", "D2;20000");

            var lines = Find("SUBMIT");
            Assert.Equal(new[] { "D1", "D2" }, lines.Select(l => l.Document_No));
            Assert.Equal(new[] { 10000, 20000 }, lines.Select(l => l.Line_No));
            Assert.Equal(-100m, lines[0].Amount);
            // Lines stay in their own journal, so another journal name finds nothing.
            Assert.Empty(Find("OTHER"));
        }

        [Fact]
        public void Find_returns_the_lines_matching_the_filter()
        {
            Submit("FILTER", "D1;10000", "D2;20000", "D3;10000");

            // The filter on Account_No 10000 matches D1 and D3 and skips D2, which keeps submit
            // order.
            var lines = Find("FILTER", new CashReceiptJournals_Filter { Field = CashReceiptJournals_Fields.Account_No, Criteria = "10000" });
            Assert.Equal(new[] { "D1", "D3" }, lines.Select(l => l.Document_No));
        }

        [Fact]
        public void An_updated_line_is_found_changed()
        {
            Submit("UPDATE", "D1;10000");
            var line = Find("UPDATE").Single();
            line.Description = "changed";

            WorkflowInvoker.Invoke(Connect(new UpdateCashRecieptJournalLine { JournalName = new InArgument<string>("UPDATE"), JournalLine = new InArgument<CashReceiptJournals>(line) }));

            Assert.Equal("changed", Find("UPDATE").Single().Description);
            // The line read before the update is out of date: the service refuses it with a fault.
            var fault = Assert.Throws<SoapException>(() => WorkflowInvoker.Invoke(Connect(new UpdateCashRecieptJournalLine { JournalName = new InArgument<string>("UPDATE"), JournalLine = new InArgument<CashReceiptJournals>(line) })));
            Assert.Contains("does not exist", fault.Message);
        }

        [Fact]
        public void Get_items_reads_every_item()
        {
            var items = (Items_iOS[])WorkflowInvoker.Invoke(Connect(new GetItemIOSItems()))["Items"];

            Assert.Equal(new[] { "1000", "1100", "1120" }, items.Select(i => i.No));
            Assert.Equal(120.5m, items[1].Unit_Price);
        }

        [Fact]
        public void Set_applies_to_ID_then_apply_sets_the_line_amount_from_the_entries()
        {
            Submit("APPLY", "PAY-1;10000");
            SetAppliesToIDCodeUnit SetAppliesTo(int entryNo, decimal amount) => Connect(new SetAppliesToIDCodeUnit
            {
                JournalTemplateName = new InArgument<string>("CASHRCPT"),
                JournalName = new InArgument<string>("APPLY"),
                JournalLineLineNo = new InArgument<int>(10000),
                LedgerEntryNo = new InArgument<int>(entryNo),
                Amount = new InArgument<decimal>(amount),
            });
            var apply = Connect(new ApplyLedgerEntriesCodeUnit
            {
                JournalTemplateName = new InArgument<string>("CASHRCPT"),
                JournalName = new InArgument<string>("APPLY"),
                JournalLineLineNo = new InArgument<int>(10000),
            });

            // Applying before any entry is marked applies-to fails with a SOAP fault.
            Assert.Throws<SoapException>(() => WorkflowInvoker.Invoke(apply));
            // Entries 1 and 2 are marked with amounts 1500 and 250.75; the line's Applies_to_ID
            // then becomes its document number.
            WorkflowInvoker.Invoke(SetAppliesTo(1, 1500m));
            WorkflowInvoker.Invoke(SetAppliesTo(2, 250.75m));
            Assert.Equal("PAY-1", Find("APPLY").Single().Applies_to_ID);
            WorkflowInvoker.Invoke(apply);

            // Apply replaces the submitted -100 with the negated sum of the entries: -(1500 +
            // 250.75) = -1750.75.
            Assert.Equal(-1750.75m, Find("APPLY").Single().Amount);
            // An unknown ledger entry number is refused with a fault.
            Assert.Throws<SoapException>(() => WorkflowInvoker.Invoke(SetAppliesTo(99, 1m)));
        }

        [Fact]
        public void Credentials_take_the_secure_password_when_the_password_is_empty_and_the_domain_when_given()
        {
            var securePassword = new SecureString();
            foreach (var c in Password) securePassword.AppendChar(c);
            // An empty password makes the activity use SecurePassword, which holds the right
            // secret.
            var activity = Connect(new GetItemIOSItems(), password: "");
            activity.SecurePassword = new InArgument<SecureString>(securePassword);
            Assert.Equal(3, ((Items_iOS[])WorkflowInvoker.Invoke(activity)["Items"]).Length);

            // This second server demands domain CORP: calls with it succeed, calls without it are
            // refused.
            var withDomain = Start("CORP");
            Assert.Equal(3, ((Items_iOS[])WorkflowInvoker.Invoke(Connect(new GetItemIOSItems(), domain: "CORP", baseUrl: withDomain))["Items"]).Length);
            Assert.Throws<WebException>(() => WorkflowInvoker.Invoke(Connect(new GetItemIOSItems(), baseUrl: withDomain)));

            Assert.Throws<WebException>(() => WorkflowInvoker.Invoke(Connect(new GetItemIOSItems(), password: "wrong")));
        }

        [Fact]
        public void A_trailing_slash_of_the_base_url_is_dropped()
        {
            // Items are still read with a trailing slash on the base URL, because the activity
            // drops it.
            Assert.Equal(3, ((Items_iOS[])WorkflowInvoker.Invoke(Connect(new GetItemIOSItems(), baseUrl: Server.Value + "/"))["Items"]).Length);
        }
    }
}
