using Jalrivia.GameSystem.Model;

namespace Jalrivia.Shared.Analytics.Events
{
    /// <summary>
    /// The payload kinds of an inbox message as analytics reads them.
    /// </summary>
    public static class MessagePayload
    {
        public static class Type
        {
            /// <summary>
            /// No payload: a kind no payload of the model has.
            /// </summary>
            public const InboxMessageModel.InboxMessageType.Type None = (InboxMessageModel.InboxMessageType.Type)(-1);
        }
    }
}
