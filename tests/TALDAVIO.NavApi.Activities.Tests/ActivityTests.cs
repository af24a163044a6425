/*
 * Each test runs an activity through WorkflowInvoker.Invoke, which checks bound arguments in
 * CacheMetadata, gives every unset argument an empty one, runs the begin and end halves and hands
 * back output arguments keyed by property name. No network is needed except for one test, which
 * points an activity at a loopback port with no listener to make the call fail. The tests cover
 * fresh output objects, the DataTable conversion, validation messages, ContinueOnError, designer
 * attributes and the helper base classes.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using NavService.CashReceiptJournals;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Contracts;
using Xunit;

namespace TALDAVIO.NavApi.Activities.Tests
{
    public class ActivityTests
    {
        [Fact]
        public void CreateCashReceiptJournalsObject_gives_a_new_empty_line_each_run()
        {
            var activity = new CreateCashReceiptJournalsObject();
            // The same activity instance runs twice, so the differing results show it builds a new
            // object on every execution rather than keeping one.
            var first = (CashReceiptJournals)WorkflowInvoker.Invoke(activity)["CashReceiptJournalsObject"];
            var second = (CashReceiptJournals)WorkflowInvoker.Invoke(activity)["CashReceiptJournalsObject"];

            Assert.NotSame(first, second);
            Assert.Null(first.Key);
            Assert.False(first.Line_NoSpecified);
        }

        [Fact]
        public void ObjectsToDataTable_takes_columns_from_the_properties_and_null_as_DBNull()
        {
            var lines = new[] { new CashReceiptJournals { Document_No = "D1", Amount = 5m }, new CashReceiptJournals { Description = "second" } };
            var table = (DataTable)WorkflowInvoker.Invoke(new ObjectsToDataTable { Objects = new InArgument<IEnumerable<object>>(lines) })["OutputDataTable"];

            // One column per public property, including properties that neither row sets.
            Assert.Equal(typeof(CashReceiptJournals).GetProperties().Length, table.Columns.Count);
            Assert.Equal(typeof(decimal), table.Columns["Amount"].DataType);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("D1", table.Rows[0]["Document_No"]);
            // D1 left Description null, which lands in the table as DBNull.
            Assert.Equal(DBNull.Value, table.Rows[0]["Description"]);
            Assert.Equal("second", table.Rows[1]["Description"]);

            // Anonymous objects with an int? property: the column takes the underlying int type,
            // and the null value becomes DBNull.
            var nullable = (DataTable)WorkflowInvoker.Invoke(new ObjectsToDataTable { Objects = new InArgument<IEnumerable<object>>(new object[] { new { Qty = (int?)3 }, new { Qty = (int?)null } }) })["OutputDataTable"];
            Assert.Equal(typeof(int), nullable.Columns["Qty"].DataType);
            Assert.Equal(3, nullable.Rows[0]["Qty"]);
            Assert.Equal(DBNull.Value, nullable.Rows[1]["Qty"]);

            // Columns come from the elements' runtime type, because the argument is typed
            // IEnumerable<object>; with no elements there is no type, so no columns.
            var empty = (DataTable)WorkflowInvoker.Invoke(new ObjectsToDataTable { Objects = new InArgument<IEnumerable<object>>(new object[0]) })["OutputDataTable"];
            Assert.Empty(empty.Columns);
            Assert.Empty(empty.Rows);
        }

        [Fact]
        public void Unbound_arguments_are_validation_errors()
        {
            // Invoke joins all validation errors with newlines, so an exact match also proves that
            // only this one argument is reported.
            Assert.Equal("Filter cannot be null.", Assert.Throws<InvalidOperationException>(() => WorkflowInvoker.Invoke(new FindCashRecieptJournalLines())).Message);
            Assert.Equal("JournalLine cannot be null.", Assert.Throws<InvalidOperationException>(() => WorkflowInvoker.Invoke(new UpdateCashRecieptJournalLine())).Message);
            Assert.Equal("Objects cannot be null.", Assert.Throws<InvalidOperationException>(() => WorkflowInvoker.Invoke(new ObjectsToDataTable())).Message);
        }

        [Fact]
        public void A_failing_activity_faults_the_workflow_unless_ContinueOnError_is_set()
        {
            // Nothing listens on this port.
            var port = ServiceTests.FreePort();
            // Builds a new activity per call, so the two runs share no bound arguments.
            GetItemIOSItems Activity(bool continueOnError) => new GetItemIOSItems
            {
                BaseURL = new InArgument<string>($"http://127.0.0.1:{port}"),
                CompanyName = new InArgument<string>("Company"),
                Username = new InArgument<string>("user"),
                Password = new InArgument<string>("secret"),
                ContinueOnError = new InArgument<bool>(continueOnError),
            };

            // The refused connection surfaces from EndExecute as the original WebException.
            Assert.Throws<WebException>(() => WorkflowInvoker.Invoke(Activity(false)));
            // With ContinueOnError the error is swallowed, and Items stays null because it is
            // never set.
            Assert.Null(WorkflowInvoker.Invoke(Activity(true))["Items"]);
        }

        [Fact]
        public void Designer_labels_come_from_the_package_resources()
        {
            Assert.Equal("Find Cash Receipt Journal Lines", TypeDescriptor.GetAttributes(typeof(FindCashRecieptJournalLines)).OfType<DisplayNameAttribute>().Single().DisplayName);
            var filter = TypeDescriptor.GetProperties(typeof(FindCashRecieptJournalLines))["Filter"];
            Assert.Equal("Filter", filter.DisplayName);
            Assert.Equal("Specifies the Filter", filter.Description);
            Assert.Equal("Input", filter.Category);
        }

        /// <summary>
        /// Exercises ContinuableAsyncCodeActivity: ExecuteAsync returns an action, and the end half
        /// later runs that action against the context.
        /// </summary>
        private class EchoActivity : ContinuableAsyncCodeActivity
        {
            public override InArgument<bool> ContinueOnError { get; set; }
            public InArgument<string> Name { get; set; }
            public OutArgument<string> Echo { get; set; }

            protected override Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
            {
                // Reads the input argument by its property name through the child-activity helper,
                // not through Name.Get.
                var name = new BaseChildActivity().GetFromContext<string>(context, nameof(Name));
                // Setting the output is deferred to the action, so it happens in the end half.
                return Task.FromResult<Action<AsyncCodeActivityContext>>(ctx => Echo.Set(ctx, name));
            }
        }

        [Fact]
        public void Child_activity_helpers_read_an_argument_by_name_and_carry_the_work_to_the_end_half()
        {
            // The end half finds the begin half's work in the user state, so the output is set.
            Assert.Equal("Ada", WorkflowInvoker.Invoke(new EchoActivity { Name = new InArgument<string>("Ada") })["Echo"]);
        }
    }
}
