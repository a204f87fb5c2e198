/*
 * Declares an interface with no members, usable only as a type.
 */
namespace Jalrivia.Shared.GoogleCalendarAPI
{
    public interface ICalendarAPI
    {
    }
}
