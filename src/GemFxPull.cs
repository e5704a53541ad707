using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool ("pull") of field effects, one scene object. RunFx takes an idle effect of the type or
/// instantiates the prefab for it, and launches it; when the effect ends it comes back here, and
/// AbstractGemFx has already released the waiting gems. Each prefab serves the type set in its
/// fxType; a type with no prefab of its own uses the first one.
/// </summary>
public class GemFxPull : MonoBehaviour, IGemFxListener
{
    public static GemFxPull instance { get; private set; }

    public BigBombExplodeFx[] fxPrefabs;

    private Dictionary<AbstractGemFx.GemFxType, Stack<AbstractGemFx>> mIdleFx = new Dictionary<AbstractGemFx.GemFxType, Stack<AbstractGemFx>>();

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public void RunFx(AbstractGemFx.GemFxType type, GamePoint point, LinkedList<GemViewController> gems, SpritePicker picker, Transform parent)
    {
        AbstractGemFx fx = TakeFx(type);
        if (fx == null)
        {
            // Nothing to show: the gems are released at once so their unite still plays.
            ReleaseGems(gems);
            return;
        }
        fx.LaunchFx(point, gems, picker, this, parent);
    }

    public void OnFxIsEnded(AbstractGemFx gemFx)
    {
        // An effect destroyed with the field it was parented to is not kept.
        if (gemFx == null)
            return;

        Stack<AbstractGemFx> idle;
        if (!mIdleFx.TryGetValue(gemFx.fxType, out idle))
        {
            idle = new Stack<AbstractGemFx>();
            mIdleFx[gemFx.fxType] = idle;
        }
        idle.Push(gemFx);
    }

    private AbstractGemFx TakeFx(AbstractGemFx.GemFxType type)
    {
        Stack<AbstractGemFx> idle;
        if (mIdleFx.TryGetValue(type, out idle))
        {
            while (idle.Count > 0)
            {
                AbstractGemFx pooled = idle.Pop();
                if (pooled != null)
                    return pooled;
            }
        }

        BigBombExplodeFx prefab = FindPrefab(type);
        if (prefab == null)
            return null;

        BigBombExplodeFx fx = Instantiate(prefab);
        fx.fxType = type;
        return fx;
    }

    private BigBombExplodeFx FindPrefab(AbstractGemFx.GemFxType type)
    {
        if (fxPrefabs == null)
            return null;

        BigBombExplodeFx first = null;
        foreach (BigBombExplodeFx prefab in fxPrefabs)
        {
            if (prefab == null)
                continue;
            if (prefab.fxType == type)
                return prefab;
            if (first == null)
                first = prefab;
        }
        return first;
    }

    private void ReleaseGems(LinkedList<GemViewController> gems)
    {
        if (gems == null)
            return;
        foreach (GemViewController gvc in gems)
        {
            if (gvc != null)
                gvc.isUniteEnabled = true;
        }
    }
}
