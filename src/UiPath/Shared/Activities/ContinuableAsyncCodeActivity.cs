using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Activities.Contracts;

namespace UiPath.Shared.Activities
{
    /// <summary>
    /// Base of the package's activities: the begin half runs ExecuteAsync, the end half invokes the
    /// action it returns, which sets the outputs. A fault is rethrown to the workflow unless
    /// ContinueOnError is true; the activity then ends without outputs.
    /// </summary>
    public abstract class ContinuableAsyncCodeActivity : AsyncCodeActivity
    {
        private readonly IBaseChildActivity userState = new BaseChildActivity();

        public abstract InArgument<bool> ContinueOnError { get; set; }

        protected abstract Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken);

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var execution = ExecuteAsync(context, CancellationToken.None);
            userState.SetToUserState(context, execution);
            // The host finds its own state again through the result's AsyncState.
            var completion = new TaskCompletionSource<object>(state);
            execution.ContinueWith(t =>
            {
                completion.SetResult(null);
                callback?.Invoke(completion.Task);
            });
            return completion.Task;
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            try
            {
                userState.GetFromUserState<Task<Action<AsyncCodeActivityContext>>>(context).GetAwaiter().GetResult()(context);
            }
            catch (Exception) when (ContinueOnError.Get(context))
            {
            }
        }
    }
}
