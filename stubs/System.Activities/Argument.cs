// Stand-in for the workflow host's runtime (System.Activities), which Mono lacks: an argument's value
// lives in the context of the run, as the host keeps it.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System.Activities
{
    public abstract class Argument
    {
        internal object Constant;

        internal static IEnumerable<PropertyInfo> Of(Activity activity) =>
            activity.GetType().GetProperties().Where(p => typeof(Argument).IsAssignableFrom(p.PropertyType));
    }

    public sealed class InArgument<T> : Argument
    {
        public InArgument()
        {
        }

        public InArgument(T value)
        {
            Constant = value;
        }

        public T Get(ActivityContext context) => context.GetValue(this) is T value ? value : default(T);
    }

    public sealed class OutArgument<T> : Argument
    {
        public void Set(ActivityContext context, T value) => context.Values[this] = value;
    }
}
