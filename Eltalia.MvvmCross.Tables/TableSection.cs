/*
 * Holds the ordered rows of one section in an observable collection and keeps each row's weak
 * parent pointing at the section that holds it. Add, Insert and the Rows setter attach rows, and
 * Remove and RemoveAt detach them. These method calls raise collection-change events on the
 * existing collection. Assigning Rows swaps in a new collection and raises a Rows property change
 * instead, so a bound view learns of the swap only through that notification.
 */
namespace Eltalia.MvvmCross.Tables
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    ///     Implementation for a table section.
    /// </summary>
    public class TableSection : TableItem<ITableSource>, ITableSection, IEnumerable<ITableRow>
    {
        #region Private Members

        /// <summary>
        /// Null until first read or after Rows is set to null; always read through ObservableRows
        /// so callers never see null.
        /// </summary>
        private ObservableCollection<ITableRow> _observableRows;

        #endregion

        #region Properties

        public TableSection() : this(null)
        {
        }

        /// <summary>
        /// Passing null, as the parameterless constructor does, leaves the section empty.
        /// </summary>
        public TableSection(IEnumerable<ITableRow> rows)
        {
            Rows = rows;
        }

        public TableSection(params ITableRow[] rows) : this((IEnumerable<ITableRow>)rows) { }

        /// <summary>
        ///     Unique identifier for the section.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///     Identifier for the view for the header of this section.
        /// </summary>
        public string HeaderTypeIdentifier { get; set; }

        /// <summary>
        ///     Identifier for the view for the footer of this section.
        /// </summary>
        public string FooterTypeIdentifier { get; set; }

        public string HeaderStyleIdentifier { get; set; }

        public string FooterStyleIdentifier { get; set; }

        /// <summary>
        ///     Observable version of <see cref="Rows" />.
        /// </summary>
        private ObservableCollection<ITableRow> ObservableRows
        {
            get
            {
                return _observableRows ?? (_observableRows = new ObservableCollection<ITableRow>());
            }
        }

        /// <summary>
        ///     Rows within the section.
        /// </summary>
        public IEnumerable<ITableRow> Rows
        {
            get
            {
                return ObservableRows;
            }
            set
            {
                if (value != null)
                {
                    // Materialised once so the same row instances that get their parent set are
                    // the ones stored, even when the sequence is lazy.
                    var rows = value.ToArray();
                    foreach (var row in rows)
                    {
                        row.WeakParent = this;
                    }
                    _observableRows = new ObservableCollection<ITableRow>(rows);
                }
                else
                {
                    // Leaving the field null makes the next read create a fresh empty collection,
                    // so Rows never returns null.
                    _observableRows = null;
                }
                // Raised for both a new collection and null, because either way the collection a
                // view was bound to is no longer the live one.
                RaisePropertyChanged(() => Rows);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Add a row to the section.
        /// </summary>
        /// <param name="row">Row to add.</param>
        public void Add(ITableRow row)
        {
            row.WeakParent = this;
            ObservableRows.Add(row);
        }

        /// <summary>
        ///     Add rows to the section.
        /// </summary>
        /// <param name="rows">Row to add.</param>
        public void AddRange(IEnumerable<ITableRow> rows)
        {
            // Each row goes through Add, so each one gets its parent and raises its own
            // collection-change event.
            foreach (var row in rows)
            {
                this.Add(row);
            }
        }

        /// <summary>
        ///     Insert a row at a specific index.
        /// </summary>
        /// <param name="index">Index to insert the row at.</param>
        /// <param name="row">Item to insert.</param>
        public void Insert(int index, ITableRow row)
        {
            row.WeakParent = this;
            ObservableRows.Insert(index, row);
        }

        /// <summary>
        ///     Remove a row from the section.
        /// </summary>
        /// <param name="row">Row to remove.</param>
        public void Remove(ITableRow row)
        {
            // A row not held by this section is ignored, so its parent link, which may point at
            // another section, stays as it is.
            if (!ObservableRows.Contains(row))
            {
                return;
            }

            row.WeakParent = null;
            ObservableRows.Remove(row);
        }

        /// <summary>
        ///     Remove a row from a specific index.
        /// </summary>
        /// <param name="index">Index to remove the row from.</param>
        public ITableRow RemoveAt(int index)
        {
            // Read first so the row can be detached and returned; an index outside 0 to Count-1
            // throws before anything changes.
            var row = ObservableRows[index];
            row.WeakParent = null;
            ObservableRows.RemoveAt(index);
            return row;
        }

        /// <summary>
        ///     Retrieve a row using it's unique identifier.
        /// </summary>
        /// <param name="identifier">Unique identifier for the row.</param>
        public ITableRow Row(string identifier)
        {
            // Linear search that returns the first row whose Id equals identifier, or null.
            // Identifier must be non-null because Equals is called on it, and rows with a null Id
            // never match.
            return ObservableRows.FirstOrDefault(r => identifier.Equals(r.Id));
        }

        public IEnumerator<ITableRow> GetEnumerator() => ObservableRows.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        #endregion
    }
}
