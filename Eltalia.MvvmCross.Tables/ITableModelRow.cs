namespace Eltalia.MvvmCross.Tables
{
    /// <summary>
    ///     Interface for TableRows that contain a data Model.
    /// </summary>
    public interface ITableModelRow<TModel> : ITableRow where TModel : class
    {
        /// <summary>
        ///     Model for the row.
        /// </summary>
        TModel Model { get; set; }
    }
}
