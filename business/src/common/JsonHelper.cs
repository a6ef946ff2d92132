using Newtonsoft.Json;

namespace common
{
    public class JsonHelper
    {
        /// <summary>
        /// Loops and members that can't be read are left out, so what the callers log never throws.
        /// </summary>
        private static readonly JsonSerializerSettings logSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (sender, args) => args.ErrorContext.Handled = true
        };

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, logSettings);
        }

        public static T JsonDeserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
