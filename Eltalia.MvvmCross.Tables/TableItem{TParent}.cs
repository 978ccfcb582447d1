/*
 * Generic base for items that know their parent, holding that parent only through a weak reference
 * so a child never keeps its section or source alive. Sections and sources set this link when they
 * take a child and clear it when they drop one.
 */
namespace Eltalia.MvvmCross.Tables
{
    using System;

    /// <summary>
    ///     Common base class for all items in a table (row, source, section).
    /// </summary>
    public abstract class TableItem<TParent> : TableItem, ITableItem<TParent> where TParent : class
    {
        #region Private Members

        private WeakReference<TParent> _weakParent;

        #endregion

        #region Properties

        /// <summary>
        ///     Weak reference to parent item.
        /// </summary>
        public TParent WeakParent
        {
            get
            {
                var parent = default(TParent);
                // Returns null when no parent was ever set or when the parent has been collected.
                _weakParent?.TryGetTarget(out parent);
                return parent;
            }
            set
            {
                // The first assignment creates the weak reference, even for null, and later
                // assignments retarget that same reference.
                if (_weakParent == null)
                {
                    _weakParent = new WeakReference<TParent>(value);
                    return;
                }

                _weakParent.SetTarget(value);
            }
        }

        #endregion

        #region Constructors

        protected TableItem()
        {
        }

        #endregion
    }
}
