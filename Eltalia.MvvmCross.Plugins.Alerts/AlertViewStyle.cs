/*
 * Selects an alert's presentation: dialog, input dialog or action sheet.
 */
namespace Eltalia.MvvmCross.Plugins.Alerts
{
    public enum AlertViewStyle
    {
        Dialog,
        InputDialog,
        ActionSheet
    }
}
