namespace Eltalia.MvvmCross.Plugins.Alerts
{
    /// <summary>
    /// Indicates the type of <see cref="AlertButton"/> to display in an <see cref="AlertMessage"/>
    /// </summary>
    public enum AlertButtonStyle
    {
        /// <summary>
        /// The default button style
        /// </summary>
        Default,

        /// <summary>
        /// Indicates the button cancels the currently shown <see cref="AlertMessage"/>. Only one button can have this <see cref="AlertButtonStyle"/>
        /// </summary>
        Cancel,

        /// <summary>
        /// Indicates that the action that will be taken when the button is pressed might be dangerous
        /// </summary>
        Destructive
    }
}
