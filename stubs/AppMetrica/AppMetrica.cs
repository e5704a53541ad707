// Stand-in for the Yandex AppMetrica Unity plugin (1.x/2.x API): sends nothing; keeps the events it is given
// in AppMetrica.ReportedEvents (name, parameters) so tests can read them.
using System.Collections;
using System.Collections.Generic;

public interface IYandexAppMetrica
{
    void ReportEvent(string message, Hashtable parameters);
}

public static class AppMetrica
{
    public static readonly List<KeyValuePair<string, Hashtable>> ReportedEvents = new List<KeyValuePair<string, Hashtable>>();

    static readonly IYandexAppMetrica mInstance = new Recorder();

    public static IYandexAppMetrica Instance
    {
        get { return mInstance; }
    }

    class Recorder : IYandexAppMetrica
    {
        public void ReportEvent(string message, Hashtable parameters)
        {
            ReportedEvents.Add(new KeyValuePair<string, Hashtable>(message, parameters));
        }
    }
}
