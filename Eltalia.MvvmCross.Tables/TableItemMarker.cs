namespace Eltalia.MvvmCross.Tables
{
    /// <summary>
    ///     Non-generic marker for every item of a table (source, section, row).
    /// </summary>
    public interface ITableItem
    {
    }
}
