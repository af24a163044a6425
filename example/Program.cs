// The host's part and no more: creates the package's activities, sets their arguments as a workflow
// author does in the designer, runs each through WorkflowInvoker and prints what comes out.
using System;
using System.Activities;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using NavService.CashReceiptJournals;
using TALDAVIO.NavApi.Activities;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Printed to standard error with exit code 2 when fewer than five positional words are
        /// given or the command is unknown; options may stand anywhere, since they are taken out by
        /// prefix first.
        /// </summary>
        private const string Usage = @"usage: Example.exe [--domain=DOMAIN] [--continue-on-error] BASEURL COMPANY USERNAME PASSWORD COMMAND
commands:
  items
  submit JOURNAL DOCUMENTNO;ACCOUNTNO;AMOUNT;DESCRIPTION...
  find JOURNAL [FIELD=CRITERIA...]
  update JOURNAL LINENO FIELD=VALUE...
  set-applies-to TEMPLATE JOURNAL LINENO ENTRYNO AMOUNT
  apply TEMPLATE JOURNAL LINENO";

        private static string baseUrl, company, username, password, domain;
        private static bool continueOnError;

        public static int Main(string[] args)
        {
            domain = args.Where(a => a.StartsWith("--domain=")).Select(a => a.Substring("--domain=".Length)).FirstOrDefault();
            continueOnError = args.Contains("--continue-on-error");
            // Every argument starting with -- counts as an option, so an unknown option is dropped
            // without a message instead of becoming a word.
            var words = args.Where(a => !a.StartsWith("--")).ToArray();
            if (words.Length < 5)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            baseUrl = words[0];
            company = words[1];
            username = words[2];
            password = words[3];
            // The count of the command's own words is not checked; a missing word throws
            // IndexOutOfRangeException, reported by the catch below with exit code 1.
            var rest = words.Skip(5).ToArray();
            try
            {
                switch (words[4])
                {
                    case "items":
                        Print(Run(new GetItemIOSItems())["Items"]);
                        break;
                    case "submit":
                        // Split with a count of 4 keeps later semicolons in the description:
                        // "D1;C10000;-25.50;Paid; in part" gives Document_No D1, Account_No
                        // C10000, Amount -25.50 and Description "Paid; in part".
                        var lines = rest.Skip(1).Select(text =>
                        {
                            var fields = text.Split(new[] { ';' }, 4);
                            var line = (CashReceiptJournals)Run(new CreateCashReceiptJournalsObject())["CashReceiptJournalsObject"];
                            // Each value-type field is set with its Specified flag, since
                            // XmlSerializer leaves the value out of the request while the flag is
                            // false.
                            line.Posting_Date = DateTime.Today;
                            line.Posting_DateSpecified = true;
                            line.Document_No = fields[0];
                            line.Account_No = fields[1];
                            line.Amount = decimal.Parse(fields[2], CultureInfo.InvariantCulture);
                            line.AmountSpecified = true;
                            line.Description = fields[3];
                            return line;
                        }).ToList();
                        // ToList has already built every line, so a malformed word throws before
                        // anything is submitted.
                        Run(new SubmitCashReceiptJournals { JournalName = new InArgument<string>(rest[0]), CashReceiptJournals = new InArgument<IEnumerable<CashReceiptJournals>>(lines) });
                        Console.WriteLine($"Submitted {lines.Count} line(s) to {rest[0]}.");
                        break;
                    case "find":
                        Print(Find(rest[0], rest.Skip(1)));
                        break;
                    case "update":
                        // The line is read back first through its Line_No filter; Single throws
                        // unless exactly one line matches.
                        var changed = Find(rest[0], new[] { "Line_No=" + rest[1] }).Single();
                        foreach (var change in rest.Skip(2).Select(c => c.Split(new[] { '=' }, 2)))
                        {
                            // GetProperty matches case-sensitively; a FIELD naming no property
                            // gives null and the next line throws NullReferenceException.
                            var property = typeof(CashReceiptJournals).GetProperty(change[0]);
                            // ChangeType converts with invariant culture, so Amount=12.50 becomes
                            // the decimal 12.50 whatever the machine's culture.
                            property.SetValue(changed, Convert.ChangeType(change[1], property.PropertyType, CultureInfo.InvariantCulture));
                            // Sets the flag where one of that name exists, such as AmountSpecified
                            // for Amount; string fields have none.
                            typeof(CashReceiptJournals).GetProperty(change[0] + "Specified")?.SetValue(changed, true);
                        }
                        Run(new UpdateCashRecieptJournalLine { JournalName = new InArgument<string>(rest[0]), JournalLine = new InArgument<CashReceiptJournals>(changed) });
                        Console.WriteLine($"Updated line {rest[1]} of {rest[0]}.");
                        break;
                    case "set-applies-to":
                        Run(new SetAppliesToIDCodeUnit
                        {
                            JournalTemplateName = new InArgument<string>(rest[0]),
                            JournalName = new InArgument<string>(rest[1]),
                            JournalLineLineNo = new InArgument<int>(int.Parse(rest[2])),
                            LedgerEntryNo = new InArgument<int>(int.Parse(rest[3])),
                            Amount = new InArgument<decimal>(decimal.Parse(rest[4], CultureInfo.InvariantCulture)),
                        });
                        Console.WriteLine($"Line {rest[2]} of {rest[1]} applies to ledger entry {rest[3]}.");
                        break;
                    case "apply":
                        Run(new ApplyLedgerEntriesCodeUnit
                        {
                            JournalTemplateName = new InArgument<string>(rest[0]),
                            JournalName = new InArgument<string>(rest[1]),
                            JournalLineLineNo = new InArgument<int>(int.Parse(rest[2])),
                        });
                        Console.WriteLine($"Applied the marked ledger entries to line {rest[2]} of {rest[1]}.");
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
                return 0;
            }
            catch (Exception e)
            {
                // Any exception, from parsing the words or from a running activity, ends here with
                // only its message and exit code 1.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        /// <summary>
        /// One filter per word, split at the first '='; a word without '=' throws on f[1], and
        /// Enum.Parse throws for a FIELD that is not exactly a member name of
        /// CashReceiptJournals_Fields, case included.
        /// </summary>
        private static CashReceiptJournals[] Find(string journal, IEnumerable<string> filters) =>
            (CashReceiptJournals[])Run(new FindCashRecieptJournalLines
            {
                JournalName = new InArgument<string>(journal),
                Filter = new InArgument<CashReceiptJournals_Filter[]>(filters.Select(f => f.Split(new[] { '=' }, 2)).Select(f => new CashReceiptJournals_Filter
                {
                    Field = (CashReceiptJournals_Fields)Enum.Parse(typeof(CashReceiptJournals_Fields), f[0]),
                    Criteria = f[1],
                }).ToArray()),
            })["JournalLines"];

        /// <summary>Objects To DataTable, then the table, tab-separated.</summary>
        private static void Print(object objects)
        {
            // A CashReceiptJournals[] passes this cast through array covariance; a value that is
            // not a sequence of reference-type objects throws InvalidCastException.
            var table = (DataTable)Run(new ObjectsToDataTable { Objects = new InArgument<IEnumerable<object>>((IEnumerable<object>)objects) })["OutputDataTable"];
            if (table == null) return;
            Console.WriteLine(string.Join("\t", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            // string.Join calls ToString on each cell, so dates and decimals print in the current
            // culture.
            foreach (DataRow row in table.Rows) Console.WriteLine(string.Join("\t", row.ItemArray));
        }

        /// <summary>Sets the connection arguments that the activity has and ContinueOnError, then runs it.</summary>
        private static IDictionary<string, object> Run(Activity activity)
        {
            // Every activity gets the same six settings; each key is matched to a property
            // ignoring case, and the ?. below skips a setting the activity has no property for.
            var arguments = new Dictionary<string, object> { ["BaseUrl"] = baseUrl, ["CompanyName"] = company, ["Username"] = username, ["Password"] = password, ["Domain"] = domain, ["ContinueOnError"] = continueOnError };
            foreach (var argument in arguments)
            {
                var property = activity.GetType().GetProperty(argument.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // Builds a new instance of the property's type around the value through a
                // one-argument constructor, replacing any earlier value; a type without such a
                // constructor throws MissingMethodException.
                property?.SetValue(activity, Activator.CreateInstance(property.PropertyType, argument.Value));
            }
            // WorkflowInvoker.Invoke blocks until the activity completes and returns its out
            // arguments keyed by name.
            return WorkflowInvoker.Invoke(activity);
        }
    }
}
