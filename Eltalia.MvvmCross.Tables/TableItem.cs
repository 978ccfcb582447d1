/*
 * Non-generic root that gives every table item MvvmCross property-change notification.
 */
namespace Eltalia.MvvmCross.Tables
{
    using global::MvvmCross.Core.ViewModels;

    public abstract class TableItem : MvxNotifyPropertyChanged, ITableItem
    {
        protected TableItem()
        {
        }
    }
}
