using Newtonsoft.Json;

namespace Jalrivia.Shared.Utilities
{
    public static class JsonHelper
    {
        /// <summary>
        /// JSON of value with the serializer's default settings, on one line.
        /// </summary>
        public static string SerializeNormal(object value)
        {
            return JsonConvert.SerializeObject(value, Formatting.None);
        }
    }
}
