/*
 * Contract for a section that belongs to a table source and holds rows. It carries header and
 * footer type and style identifiers for the views around the rows, exposes the rows as a sequence,
 * and offers add, insert, remove and lookup by identifier. In TableSection, each call that adds a
 * row sets the row's parent to the section, and each removal clears it. RemoveAt returns the
 * removed row, and Row returns null when no row has the given identifier.
 */
namespace Eltalia.MvvmCross.Tables
{
    using System.Collections.Generic;

    /// <summary>
    ///     Interface for a table section.
    /// </summary>
    public interface ITableSection : ITableItem<ITableSource>
    {
        /// <summary>
        ///     Unique identifier for the section.
        /// </summary>
        string Id { get; set; }

        /// <summary>
        ///     Identifier for the view for the header of this section.
        /// </summary>
        string HeaderTypeIdentifier { get; set; }

        /// <summary>
        ///     Identifier for the view for the footer of this section.
        /// </summary>
        string FooterTypeIdentifier { get; set; }

        /// <summary>
        /// Style counterpart of HeaderTypeIdentifier; TableSection stores it without change
        /// notification.
        /// </summary>
        string HeaderStyleIdentifier { get; set; }

        /// <summary>
        /// Style counterpart of FooterTypeIdentifier, also stored without notification.
        /// </summary>
        string FooterStyleIdentifier { get; set; }

        /// <summary>
        ///     Rows within the section.
        /// </summary>
        IEnumerable<ITableRow> Rows { get; set; }

        /// <summary>
        ///     Add a row to the section.
        /// </summary>
        /// <param name="row">Row to add.</param>
        void Add(ITableRow row);

        /// <summary>
        ///     Add rows to the section.
        /// </summary>
        /// <param name="rows">Row to add.</param>
        void AddRange(IEnumerable<ITableRow> rows);

        /// <summary>
        /// Inserts the specified row.
        /// </summary>
        /// <param name="index"> Index to insert the row at </param>
        /// <param name="row"> Row to insert </param>
        void Insert(int index, ITableRow row);

        /// <summary>
        ///     Remove a row from the section.
        /// </summary>
        /// <param name="row">Row to remove.</param>
        void Remove(ITableRow row);

        /// <summary>
        ///     Remove a row from a specific index.
        /// </summary>
        /// <param name="index">Index to remove the row from.</param>
        ITableRow RemoveAt(int index);

        /// <summary>
        ///     Retrieve a row using it's unique identifier.
        /// </summary>
        /// <param name="identifier">Unique identifier for the row.</param>
        ITableRow Row(string identifier);
    }
}
