/*
 * Provides helpers that store and read an object in an async activity's UserState, and that read a
 * named property from an activity context's DataContext, yielding null when the type does not
 * match.
 */
using System.Activities;

namespace UiPath.Shared.Activities.Contracts
{
    public class BaseChildActivity : IBaseChildActivity
    {
        public U GetFromUserState<U>(AsyncCodeActivityContext context) where U : class => context.UserState as U;
        public void SetToUserState<U>(AsyncCodeActivityContext context, U value) where U : class => context.UserState = value;

        public virtual U GetFromContext<U>(ActivityContext context, string propertyName) where U : class => context.DataContext.GetProperties()[propertyName].GetValue(context.DataContext) as U;
    }
}
