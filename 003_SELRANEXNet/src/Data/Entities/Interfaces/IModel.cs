/*
 * Model contracts: an integer Id, plus copying values from another item.
 */
namespace SELRANEX.Net.Data.Entities.Interfaces
{
    public interface IModel
    {
        int Id { get; }
    }

    public interface IModel<T> : IModel
    {
        void CopyFrom(T item);
    }
}
