/*
 * Row that carries one data object of type TModel and raises a Model change notification only when
 * a different instance is assigned.
 */
namespace Eltalia.MvvmCross.Tables
{
    /// <summary>
    ///     Implementation for ITableModelRow.
    /// </summary>
    public class TableModelRow<TModel> : TableRow, ITableModelRow<TModel> where TModel : class
    {
        #region Private Members

        private TModel _model;

        #endregion

        #region Public Properties

        /// <summary>
        ///     Model for the row.
        /// </summary>
        public virtual TModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                // With a class-constrained type parameter, == compares references, so an equal but
                // distinct object still counts as a change and notifies.
                if (_model == value)
                {
                    return;
                }

                _model = value;
                RaisePropertyChanged(() => Model);
            }
        }

        #endregion

        #region Constructors

        public TableModelRow()
        {
        }

        #endregion
    }
}
