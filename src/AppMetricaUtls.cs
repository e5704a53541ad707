/*
 * Reports a level-complete analytics event with the level id as its only parameter, then writes a
 * debug log line.
 */
using UnityEngine;
using System.Collections;

public static class AppMetricaUtls {
    public static void ReportLevelCompletedEvent(this IYandexAppMetrica metrica, int levelId) {
        Hashtable ht = new Hashtable();
        ht.Add("Level id", levelId);

        metrica.ReportEvent("Level complete", ht);

        Debug.Log("On level completed reported");
    }
}
