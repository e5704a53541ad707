// Stand-in for the Firebase Analytics SDK for Unity (Firebase.Analytics): sends nothing; keeps each event it is given
// in FirebaseAnalytics.LoggedEvents as "name parameter=value ..." so the start's records and the tests can read it.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventEcommercePurchase = "ecommerce_purchase";
        public const string ParameterValue = "value";

        public static readonly List<string> LoggedEvents = new List<string>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            LoggedEvents.Add(name + string.Concat(parameters.Select(p => " " + p.name + "=" + p.value)));
        }
    }

    public class Parameter
    {
        internal readonly string name;
        internal readonly string value;

        public Parameter(string parameterName, double parameterValue)
        {
            name = parameterName;
            value = parameterValue.ToString(CultureInfo.InvariantCulture);
        }
    }
}
