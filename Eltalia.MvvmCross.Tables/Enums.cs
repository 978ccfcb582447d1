/*
 * Plain option sets: the animation a table update uses, keyboard, return key, capitalization and
 * correction settings for text input, and button row styles.
 */
namespace Eltalia.MvvmCross.Tables
{
    /// <summary>
    /// Animations to use with table update animations.
    /// </summary>
    public enum TableItemAnimation
    {
        Fade,
        Right,
        Left,
        Top,
        Bottom,
        None,
        Middle,
        /// <summary>
        /// The default in TableSource and the value EndTableUpdates resets to.
        /// </summary>
        Automatic
    }

    /// <summary>
    /// Types of keyboards that can be displayed.
    /// </summary>
    public enum KeyboardType
    {
        Default,
        Alphanumeric,
        DecimalPad,
        EmailAddress,
        NumberPad,
        PhonePad
    }

    public enum ReturnKeyType
    {
        Default,
        Done,
        Go,
        Next,
        Search,
        Send
    }

    public enum AutoCapitalizationType
    {
        AllCharacters,
        Sentences,
        Words,
        None
    }

    public enum AutoCorrectionType
    {
        Default,
        Yes,
        No
    }

    public enum ButtonRowStyle
    {
        AddRow
    }
}
