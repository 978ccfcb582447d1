/*
 * Describes one alert button by its title and style; style defaults to Default, and Identifier
 * stays unset unless assigned.
 */
namespace Eltalia.MvvmCross.Plugins.Alerts
{
    public class AlertButton
    {
        public AlertButton(string title, AlertButtonStyle style = AlertButtonStyle.Default)
        {
            Title = title;
            Style = style;
        }

        public string Title { get; set; }
        public AlertButtonStyle Style { get; set; }
        public string Identifier { get; set; }
    }
}
