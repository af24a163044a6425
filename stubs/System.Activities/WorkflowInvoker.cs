// Stand-in for the workflow host's runtime (System.Activities), which Mono lacks: runs one activity
// as the host does, without the host's designer, persistence or tracking.
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Activities
{
    public static class WorkflowInvoker
    {
        /// <summary>
        /// Validates the activity, binds each argument left unset to an empty one, runs its begin and
        /// end halves and returns the output arguments' values by name. What the activity throws is
        /// rethrown.
        /// </summary>
        public static IDictionary<string, object> Invoke(Activity workflow)
        {
            var activity = (AsyncCodeActivity)workflow;
            var metadata = new CodeActivityMetadata();
            activity.CacheMetadata(metadata);
            if (metadata.Errors.Count > 0) throw new InvalidOperationException(string.Join(Environment.NewLine, metadata.Errors));

            var arguments = Argument.Of(activity).ToList();
            foreach (var property in arguments.Where(p => p.GetValue(activity) == null))
            {
                property.SetValue(activity, Activator.CreateInstance(property.PropertyType));
            }

            var context = new AsyncCodeActivityContext(activity);
            using (var completed = new ManualResetEventSlim())
            {
                var result = activity.BeginExecute(context, r => completed.Set(), null);
                completed.Wait();
                activity.EndExecute(context, result);
            }
            return arguments.Where(p => p.PropertyType.GetGenericTypeDefinition() == typeof(OutArgument<>))
                .ToDictionary(p => p.Name, p => context.GetValue((Argument)p.GetValue(activity)));
        }
    }
}
