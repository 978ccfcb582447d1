/*
 * Holds two public flags; closeOnSelect is false when the caller leaves it out.
 */
namespace RENSARIX.Core.ViewModels
{
    public class SettingsInitModel : BaseInitModel
    {
        public bool ShowStateEdit;
        public bool CloseOnSelect;

        public SettingsInitModel(bool showStateEdit, bool closeOnSelect = false)
        {
            ShowStateEdit = showStateEdit;
            CloseOnSelect = closeOnSelect;
        }
    }
}
