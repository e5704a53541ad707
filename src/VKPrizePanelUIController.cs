/*
 * Shows a prize amount and plays switch show and hide clips before calling back. Each transition
 * waits out any running play of its clip, plays it, waits until it stops and then invokes the
 * callback. OnCloseRequest forwards OnCloseVKPrizeController to reciever.
 */
using System.Collections;
using UnityEngine;

public class VKPrizePanelUIController : ParentUIController
{
    private const string CLOSE_REQUEST = "OnCloseVKPrizeController";

    [SerializeField]
    private TextMesh m_PrizeTextMesh;    

    [SerializeField]
    [Header("Animations")]
    private string m_SwitchShowName;
    [SerializeField]
    private string m_SwitchHideName;

    /// <summary>
    /// The getter returns this stored value, not the text on the mesh.
    /// </summary>
    private long m_Prize;

    public long Prize
    {
        get
        {
            return m_Prize;
        }
        set
        {
            m_Prize = value;
            // Writes the decimal text at once, so m_PrizeTextMesh must be assigned before the
            // first set.
            m_PrizeTextMesh.text = m_Prize.ToString();
        }
    }

    public override void OnSwitchShow(System.Action callback)
    {
        StartCoroutine(OnSwitchShowing(callback));
    }

    public override void OnSwitchHide(System.Action callback)
    {
        StartCoroutine(OnSwitchHiding(callback));
    }

    private IEnumerator OnSwitchShowing(System.Action callback)
    {
        // The first loop waits for a play already in progress to end. The second holds the
        // callback until the new play finishes.
        while (cachedAnimation.IsPlaying(m_SwitchShowName))
        {
            yield return null;
        }

        cachedAnimation.Play(m_SwitchShowName);

        while (cachedAnimation.IsPlaying(m_SwitchShowName))
        {
            yield return null;
        }

        if (callback != null)
            callback();
    }

    private IEnumerator OnSwitchHiding(System.Action callback)
    {
        while (cachedAnimation.IsPlaying(m_SwitchHideName))
        {
            yield return null;
        }

        cachedAnimation.Play(m_SwitchHideName);

        while (cachedAnimation.IsPlaying(m_SwitchHideName))
        {
            yield return null;
        }

        if (callback != null)
            callback();
    }

    private void OnCloseRequest()
    {
        if (reciever != null)
            reciever.SendMessage(CLOSE_REQUEST);
    }
}
