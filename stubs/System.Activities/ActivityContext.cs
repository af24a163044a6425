// Stand-in for the workflow host's runtime (System.Activities), which Mono lacks: the context of one
// run of an activity, with its argument values, data context and user state.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace System.Activities
{
    public class ActivityContext
    {
        internal readonly Activity Activity;
        internal readonly Dictionary<Argument, object> Values = new Dictionary<Argument, object>();

        internal ActivityContext(Activity activity)
        {
            Activity = activity;
        }

        public WorkflowDataContext DataContext => new WorkflowDataContext(this);

        internal object GetValue(Argument argument) => Values.TryGetValue(argument, out var value) ? value : argument.Constant;
    }

    public sealed class AsyncCodeActivityContext : ActivityContext
    {
        internal AsyncCodeActivityContext(Activity activity) : base(activity)
        {
        }

        public object UserState { get; set; }
    }

    /// <summary>The running activity's arguments by property name, with their values.</summary>
    public sealed class WorkflowDataContext : CustomTypeDescriptor
    {
        private readonly ActivityContext context;

        internal WorkflowDataContext(ActivityContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Only the running activity's arguments are listed in this stub; the data context of
        /// System.Activities also brings in the variables in scope.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties() => new PropertyDescriptorCollection(Argument.Of(context.Activity)
            .Select(p => (PropertyDescriptor)new ArgumentDescriptor(p.Name, (Argument)p.GetValue(context.Activity), context)).ToArray());

        private sealed class ArgumentDescriptor : PropertyDescriptor
        {
            private readonly Argument argument;
            private readonly ActivityContext context;

            public ArgumentDescriptor(string name, Argument argument, ActivityContext context) : base(name, null)
            {
                this.argument = argument;
                this.context = context;
            }

            public override Type ComponentType => typeof(WorkflowDataContext);
            public override bool IsReadOnly => true;
            public override Type PropertyType => typeof(object);
            public override object GetValue(object component) => context.GetValue(argument);
            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) => throw new NotSupportedException();
            public override void SetValue(object component, object value) => throw new NotSupportedException();
            public override bool ShouldSerializeValue(object component) => false;
        }
    }
}
