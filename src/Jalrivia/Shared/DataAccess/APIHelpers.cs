/*
 * Builds API URLs by putting a fixed local host prefix before an action, optionally adding a
 * sessionToken query parameter.
 */
using System.Text;

namespace Jalrivia.Shared.DataAccess
{
    public class APIHelpers
    {
        internal static string BuildUri(string action)
        {
            string APIHostname = "http://localhost/";

            return string.Format("{0}{1}", APIHostname, action);
        }

        internal static string BuildUriWithAuthToken(string action, string authToken)
        {
            StringBuilder build = new StringBuilder();
            build.Append(BuildUri(action));
            // The action must not already carry a query string; the token is appended as given,
            // without escaping.
            build.Append("?sessionToken=");
            build.Append(authToken);

            return build.ToString();
        }
    }
}
