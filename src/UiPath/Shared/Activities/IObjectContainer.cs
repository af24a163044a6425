/*
 * Declares a container of reference-typed objects that are added, fetched, removed and checked by
 * type alone, plus filtering and clearing.
 */
namespace UiPath.Shared.Activities
{
    public interface IObjectContainer
    {
        void Add<T>(T objectToAdd) where T : class;
        T Get<T>() where T : class;
        System.Collections.Generic.IEnumerable<object> Where(System.Func<object, bool> filter);
        void Remove<T>() where T : class;
        bool Contains<T>() where T : class;
        void Clear();
    }
}
