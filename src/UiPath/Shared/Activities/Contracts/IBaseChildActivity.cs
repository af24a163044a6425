/*
 * Contract for activities that read named context values and keep typed state during async
 * execution.
 */
using System.Activities;

namespace UiPath.Shared.Activities.Contracts
{
    public interface IBaseChildActivity
    {
        T GetFromContext<T>(ActivityContext context, string propertyName) where T : class;
        T GetFromUserState<T>(AsyncCodeActivityContext context) where T : class;
        /// <summary>
        /// Pairs with GetFromUserState, and both accept reference types only.
        /// </summary>
        void SetToUserState<T>(AsyncCodeActivityContext context, T value) where T : class;
    }
}
