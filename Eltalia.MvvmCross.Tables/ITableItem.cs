namespace Eltalia.MvvmCross.Tables
{
    /// <summary>
    ///     Common base interface for all items in a table (cell, source, section).
    /// </summary>
    public interface ITableItem<TParent> : ITableItem where TParent : class
    {
        /// <summary>
        ///     Weak reference to the parent item.
        /// </summary>
        TParent WeakParent { get; set; }
    }
}
