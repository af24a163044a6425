// Stand-in for a NAV server's SOAP web services, not NAV itself: the CashReceiptJournals and Items_iOS
// pages and the ApplicationID codeunit, as the NavService clients call them, for the tests and the
// example. It listens on 127.0.0.1 only, keeps the journal lines in memory for the life of the
// process and reads its items, open customer ledger entries and journal template from NavData.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace NavServer
{
    public class Server
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly string[] LineFields = { "Key", "Line_No", "Posting_Date", "Document_No", "Account_No", "Description", "Amount", "Applies_to_ID" };
        private static readonly string[] ItemFields = { "Key", "No", "Description", "Unit_Price" };

        private readonly HttpListener listener = new HttpListener();
        private readonly string company, user, password, template;
        private readonly List<Dictionary<string, string>> items, entries;
        private readonly Dictionary<string, List<Dictionary<string, string>>> journals = new Dictionary<string, List<Dictionary<string, string>>>();
        private int keys;

        public static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: NavServer.exe PORT COMPANY USERNAME PASSWORD [DOMAIN]");
                Environment.Exit(2);
            }
            var server = new Server(int.Parse(args[0]), args[1], args[2], args[3], args.Length > 4 ? args[4] : null);
            Console.WriteLine($"Stand-in NAV server: http://127.0.0.1:{args[0]}, company \"{args[1]}\"");
            server.Run();
        }

        /// <summary>Loads NavData.xml from the program's folder and starts listening.</summary>
        public Server(int port, string company, string user, string password, string domain)
        {
            this.company = company;
            // The SOAP client sends a user with a domain as DOMAIN\user.
            this.user = string.IsNullOrEmpty(domain) ? user : domain + "\\" + user;
            this.password = password;
            var data = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NavData.xml"));
            template = (string)data.Attribute("JournalTemplate");
            items = data.Elements("Item").Select(Record).ToList();
            entries = data.Elements("LedgerEntry").Select(Record).ToList();
            items.ForEach(item => item["Key"] = NewKey());
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
        }

        /// <summary>Answers one request at a time, for as long as the process runs.</summary>
        public void Run()
        {
            while (true)
            {
                var context = listener.GetContext();
                Handle(context);
                context.Response.Close();
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            // Basic authentication, checked on the header itself: the listener's own parsing drops a domain.
            if (context.Request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)))
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "Basic realm=\"NAV\"");
                return;
            }
            // /SOAPODATA/WS/{escaped company}/{Page or Codeunit}/{name}
            var path = context.Request.RawUrl.Split('/');
            if (path.Length != 6 || path[1] != "SOAPODATA" || path[2] != "WS" || Uri.UnescapeDataString(path[3]) != company)
            {
                response.StatusCode = 404;
                return;
            }
            XElement result;
            try
            {
                var operation = XElement.Load(context.Request.InputStream).Element(Soap + "Body").Elements().First();
                result = Execute(path[4] + "/" + path[5], operation);
            }
            catch (Exception e)
            {
                response.StatusCode = 500;
                result = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message), new XElement("detail"));
            }
            response.ContentType = "text/xml; charset=utf-8";
            using (var writer = new StreamWriter(response.OutputStream, new UTF8Encoding(false)))
            {
                new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", result)).Save(writer);
            }
        }

        /// <summary>Does one operation; a failed rule throws, and the caller answers with a SOAP fault.</summary>
        private XElement Execute(string service, XElement operation)
        {
            var ns = operation.Name.Namespace;
            string Argument(string name) => (string)operation.Element(ns + name);
            var result = new XElement(ns + operation.Name.LocalName + "_Result");
            switch (service + ":" + operation.Name.LocalName)
            {
                case "Page/CashReceiptJournals:CreateMultiple":
                    var journal = Journal(Argument("CurrentJournalBatchName"));
                    var created = new XElement(ns + "CashReceiptJournals_List");
                    foreach (var sent in operation.Element(ns + "CashReceiptJournals_List").Elements())
                    {
                        var line = Record(sent);
                        line["Line_No"] = ((journal.Count + 1) * 10000).ToString(CultureInfo.InvariantCulture);
                        line["Key"] = NewKey();
                        journal.Add(line);
                        created.Add(Xml(ns + "CashReceiptJournals", LineFields, line));
                    }
                    result.Add(created);
                    break;
                case "Page/CashReceiptJournals:ReadMultiple":
                    result.Add(new XElement(result.Name, Read(Journal(Argument("CurrentJournalBatchName")), operation).Select(line => Xml(ns + "CashReceiptJournals", LineFields, line))));
                    break;
                case "Page/CashReceiptJournals:Update":
                    var changed = Record(operation.Element(ns + "CashReceiptJournals"));
                    var stored = Journal(Argument("CurrentJournalBatchName")).FirstOrDefault(line => line["Key"] == Value(changed, "Key"))
                        ?? throw new InvalidOperationException("The journal line does not exist, or it was changed after it was read.");
                    foreach (var field in changed) stored[field.Key] = field.Value;
                    stored["Key"] = NewKey();
                    result.Add(Xml(ns + "CashReceiptJournals", LineFields, stored));
                    break;
                case "Page/Items_iOS:ReadMultiple":
                    result.Add(new XElement(result.Name, Read(items, operation).Select(item => Xml(ns + "Items_iOS", ItemFields, item))));
                    break;
                case "Codeunit/ApplicationID:CustomerSetApplicationID":
                    var paid = Line(Argument("journalTemplateName"), Argument("journalBatchName"), Argument("journalLineNo"));
                    var entry = entries.FirstOrDefault(e => e["Entry_No"] == Argument("ledgerEntryNo"))
                        ?? throw new InvalidOperationException($"Customer ledger entry {Argument("ledgerEntryNo")} is not open.");
                    paid["Applies_to_ID"] = Value(paid, "Document_No");
                    entry["Applies_to_ID"] = paid["Applies_to_ID"];
                    entry["Amount_to_Apply"] = Argument("amountToApply");
                    break;
                case "Codeunit/ApplicationID:CallApplyLedgerEntry":
                    var payment = Line(Argument("journalTemplateName"), Argument("journalBatchName"), Argument("journalLineNo"));
                    var marked = entries.Where(e => Value(payment, "Applies_to_ID") != null && Value(e, "Applies_to_ID") == payment["Applies_to_ID"]).ToList();
                    if (marked.Count == 0) throw new InvalidOperationException("No entries are marked with the Applies-to ID of the journal line.");
                    payment["Amount"] = (-marked.Sum(e => decimal.Parse(e["Amount_to_Apply"], CultureInfo.InvariantCulture))).ToString(CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new InvalidOperationException($"{service} has no operation {operation.Name.LocalName}.");
            }
            return result;
        }

        private List<Dictionary<string, string>> Journal(string name)
        {
            if (!journals.TryGetValue(name ?? "", out var lines)) journals[name ?? ""] = lines = new List<Dictionary<string, string>>();
            return lines;
        }

        private Dictionary<string, string> Line(string journalTemplate, string journal, string lineNo) =>
            (journalTemplate == template ? Journal(journal).FirstOrDefault(line => line["Line_No"] == lineNo) : null)
            ?? throw new InvalidOperationException($"Journal line {journalTemplate} {journal} {lineNo} does not exist.");

        /// <summary>The records where every filter's field equals its criteria; a set size of 0 means all.</summary>
        private static IEnumerable<Dictionary<string, string>> Read(IEnumerable<Dictionary<string, string>> records, XElement operation)
        {
            var ns = operation.Name.Namespace;
            var filters = operation.Elements(ns + "filter").ToList();
            // Criteria is compared with the stored text exactly in this stub, unlike NAV, which
            // reads it as a filter expression with ranges, wildcards and alternatives.
            var found = records.Where(r => filters.All(f => Value(r, (string)f.Element(ns + "Field")) == (string)f.Element(ns + "Criteria")));
            var setSize = (int)operation.Element(ns + "setSize");
            // bookmarkKey is never read in this stub, unlike NAV, which returns the records after
            // the bookmarked one; repeated calls here give the same first set.
            return setSize > 0 ? found.Take(setSize) : found;
        }

        private string NewKey() => (++keys).ToString(CultureInfo.InvariantCulture);

        private static string Value(Dictionary<string, string> record, string field) => field != null && record.TryGetValue(field, out var value) ? value : null;

        private static Dictionary<string, string> Record(XElement element) => element.HasElements
            ? element.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value)
            : element.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value);

        private static XElement Xml(XName name, string[] fields, Dictionary<string, string> record) =>
            new XElement(name, fields.Where(record.ContainsKey).Select(field => new XElement(name.Namespace + field, record[field])));
    }
}
