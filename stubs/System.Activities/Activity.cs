// Stand-in for the workflow host's runtime (System.Activities), which Mono lacks: only the members
// this package's activities call, so that they build and run outside the host.
using System.Collections.Generic;

namespace System.Activities
{
    public abstract class Activity
    {
    }

    public abstract class AsyncCodeActivity : Activity
    {
        protected internal virtual void CacheMetadata(CodeActivityMetadata metadata)
        {
        }

        protected internal abstract IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state);

        protected internal abstract void EndExecute(AsyncCodeActivityContext context, IAsyncResult result);
    }

    public sealed class CodeActivityMetadata
    {
        internal readonly List<string> Errors = new List<string>();

        internal CodeActivityMetadata()
        {
        }

        public void AddValidationError(string message) => Errors.Add(message);
    }

    /// <summary>Marker only: the host's check of required arguments is not rebuilt here.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredArgumentAttribute : Attribute
    {
    }

    /// <summary>Marker only: the host's check of overload groups is not rebuilt here.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class OverloadGroupAttribute : Attribute
    {
        public OverloadGroupAttribute(string groupName)
        {
        }
    }
}
