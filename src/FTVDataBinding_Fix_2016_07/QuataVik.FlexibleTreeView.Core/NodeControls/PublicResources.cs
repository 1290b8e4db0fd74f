/*
 * Contract for objects exposing a readable and writable identifier of type T.
 */
namespace QuataVik.FlexibleTreeView.Nodes
{
    public interface IIndexable<T>
    {
        T Id { get; set; }
    }
}
