/*
 * Describes a message-box request raised through ShowMessagetEventHandler, with enums for buttons,
 * icon, default button and answer.
 */
namespace TelsaDex.Model
{
    public enum MessageButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel
    }

    /// <summary>
    /// Aliases share values, for example Hand, Stop and Error are all 16, so they cannot be told
    /// apart and ToString of 16 yields only one of the names.
    /// </summary>
    public enum MessageIcon
    {
        None = 0,
        Hand = 16,
        Stop = 16,
        Error = 16,
        Question = 32,
        Exclamation = 48,
        Warning = 48,
        Asterisk = 64,
        Information = 64
    }

    public enum MessageDefaultButton
    {
        Button1 = 0,
        Button2 = 256,
        Button3 = 512,
    }

    public enum MessageResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
    }

    public delegate void ShowMessagetEventHandler(object sender, MessageEventArgs e);

    public class MessageEventArgs
    {
        public string Text { get; set; }

        public string Caption { get; set; }

        public MessageButtons Buttons { get; set; }

        public MessageIcon Icon { get; set; }

        public MessageDefaultButton DefaultButton { get; set; }

        /// <summary>
        /// Has a setter, so a handler can write the user's answer into the same object the raiser
        /// still holds.
        /// </summary>
        public MessageResult Result { get; set; }
    }// class MessageEventArgs
}// namespace TelsaDex.Model
