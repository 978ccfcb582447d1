namespace Eltalia.MvvmCross.Tables
{
    /// <summary>
    ///     Interface for a row.
    /// </summary>
    public interface ITableRow : ITableItem<ITableSection>
    {
        /// <summary>
        ///     Unique identifier for the row.
        /// </summary>
        string Id { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this <see cref="ITableRow"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        bool Enabled { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this <see cref="ITableRow"/> is selectable.
        /// </summary>
        /// <value><c>true</c> if selectable; otherwise, <c>false</c>.</value>
        bool Selectable { get; set; }

        /// <summary>
        ///     Identifier for the row cell type.
        /// </summary>
        string TypeIdentifier { get; set; }

        /// <summary>
        ///     Identifier for the row cell style.
        /// </summary>
        string StyleIdentifier { get; set; }

        /// <summary>
        ///     Number of items to indent the content of this row.
        /// </summary>
        int IndentationLevel { get; set; }
    }
}
