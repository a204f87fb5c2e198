/*
 * Carries an error type and a dialog ID as plain public fields.
 */
namespace Jalrivia.Shared.Views.Components
{
    public class MessageCallback
    {
        public int errorType;
        public int dialogID;
    }
}
