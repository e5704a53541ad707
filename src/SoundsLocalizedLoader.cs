/*
 * On Awake, loads one audio clip from Resources for each name template formatted with the system
 * language, keeps only clips whose name matches, and sends the list to a receiver by SendMessage.
 * The component then removes itself in every case.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundsLocalizedLoader : MonoBehaviour
{
    public string searchPath;
    public string[] soundsNameTemplates;

    public GameObject reciever;
    public string recieverMethod;

    void Awake()
    {
        // Incomplete setup removes the component without sending anything.
        if (soundsNameTemplates == null || reciever == null || string.IsNullOrEmpty(recieverMethod) || searchPath == null)
        {
            Destroy(this);
            return;
        }
        
        LinkedList<AudioClip> matchingClips = new LinkedList<AudioClip>();

        for (int i = 0; i < soundsNameTemplates.Length; i++)
        {
            if (soundsNameTemplates[i] == null)
                continue;

            // For example, template "Tick_{0}" under Russian gives "Tick_Russian", and searchPath
            // "Sounds/{0}" then loads "Sounds/Tick_Russian".
            string clipName = string.Format(soundsNameTemplates[i], Application.systemLanguage);
            AudioClip clip = Resources.Load(string.Format(searchPath, clipName)) as AudioClip;

            if (clip == null)
                continue;

            // A loaded clip whose name differs from the expected name is discarded.
            if (!clip.name.Equals(clipName))
            {
                Destroy(clip);
                continue;
            }

            matchingClips.AddLast(clip);
        }

        // The list is sent even when empty.
        reciever.SendMessage(recieverMethod, matchingClips);
        Destroy(this);
    }
}
