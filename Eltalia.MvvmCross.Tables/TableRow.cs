/*
 * Abstract base for every row, whose parent is its section. Enabled, Selectable and
 * IndentationLevel notify bound views when they change. Id and the type and style identifiers are
 * plain properties that raise nothing, so changing them later sends no notification.
 */
namespace Eltalia.MvvmCross.Tables
{
    /// <summary>
    ///     Implementation for TableRow.
    /// </summary>
    public abstract class TableRow : TableItem<ITableSection>, ITableRow
    {
        #region Private Members

        /// <summary>
        /// Rows start enabled and selectable, and a row opts out by setting these to false.
        /// </summary>
        private bool _enabled = true;

        private bool _selectable = true;

        /// <summary>
        /// Defaults to zero, and there is no range check, so negative values are stored as given.
        /// </summary>
        private int _indentationLevel;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TableRow"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                // Notifies only on an actual change, so repeated writes of the same value stay
                // silent.
                if (_enabled != value)
                {
                    _enabled = value;
                    RaisePropertyChanged(() => Enabled);
                }
            }
        }

        /// <summary>
        ///     Unique identifier for the row.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this <see cref="TableRow"/> is selectable.
        /// </summary>
        /// <value><c>true</c> if selectable; otherwise, <c>false</c>.</value>
        public bool Selectable
        {
            get
            {
                return _selectable;
            }
            set
            {
                if (_selectable != value)
                {
                    _selectable = value;
                    RaisePropertyChanged(() => Selectable);
                }
            }
        }

        /// <summary>
        ///     Identifier for the row cell type.
        /// </summary>
        public string TypeIdentifier { get; set; }

        /// <summary>
        ///     Identifier for the row cell style.
        /// </summary>
        public string StyleIdentifier { get; set; }

        /// <summary>
        ///     Number of items to indent the content of this row.
        /// </summary>
        public int IndentationLevel
        {
            get
            {
                return _indentationLevel;
            }
            set
            {
                // Unlike Enabled and Selectable, there is no equality check here: every assignment
                // raises a notification, even one that repeats the current value.
                _indentationLevel = value;
                RaisePropertyChanged(() => IndentationLevel);
            }
        }

        #endregion
    }
}
