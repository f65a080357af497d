// Stand-in for Firebase's dependency check and Analytics: events are logged to standard output.
using System.Linq;

namespace Firebase
{
    /// <summary>
    /// This stub keeps only Available and UnavailableOther; the Firebase SDK's enum also has other
    /// Unavailable statuses, such as missing or updating.
    /// </summary>
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        readonly string m_name;
        readonly object m_value;

        public Parameter(string parameterName, string parameterValue)
        {
            m_name = parameterName;
            m_value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            m_name = parameterName;
            m_value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            m_name = parameterName;
            m_value = parameterValue;
        }

        public override string ToString()
        {
            return m_name + "=" + m_value;
        }
    }

    public class FirebaseAnalytics
    {
        public static string EventEcommercePurchase { get { return "ecommerce_purchase"; } }
        public static string EventLevelUp { get { return "level_up"; } }
        public static string EventSpendVirtualCurrency { get { return "spend_virtual_currency"; } }
        public static string EventTutorialBegin { get { return "tutorial_begin"; } }
        public static string EventTutorialComplete { get { return "tutorial_complete"; } }
        public static string EventViewItem { get { return "view_item"; } }
        public static string ParameterCurrency { get { return "currency"; } }
        public static string ParameterItemId { get { return "item_id"; } }
        public static string ParameterScore { get { return "score"; } }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            UnityEngine.Debug.Log("Analytics event " + name + string.Concat(parameters.Select(p => " " + p)));
        }
    }
}
