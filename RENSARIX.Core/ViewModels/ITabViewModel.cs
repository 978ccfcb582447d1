/*
 * Contract giving a tab's view model a settable title string.
 */
namespace RENSARIX.Core.ViewModels
{
	public interface ITabViewModel
	{
		string TabTitle { get; set; }
	}
}
