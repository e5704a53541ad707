// Stand-in for Unity's player loop (Unity is the host and is not here): the lifecycle messages found by
// reflection (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, SendMessage and
// the deferred Destroy. Host.cs drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        internal static List<Component> pending = new List<Component>();
        internal static int hold;
        internal static int buildingPrefab;
        internal static double time;
        internal static int frame;
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroys.Clear();
            pending.Clear();
            hold = 0;
            buildingPrefab = 0;
            time = 0;
            frame = 0;
        }

        // Not destroyed, and on an object active in the hierarchy.
        internal static bool Alive(Component c)
        {
            return !c.destroyed && c.owner != null && c.owner.activeInHierarchy;
        }

        // A value that can be passed as a parameter of type t.
        internal static bool Fits(Type t, object value)
        {
            return t.IsInstanceOfType(value) || value == null && !t.IsValueType;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
            if (go.prefab)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
            }
            if (hold > 0)
            {
                c.pending = true;
                pending.Add(c);
            }
            else
            {
                Activate(c);
            }
        }

        // Objects created between Hold and Release get their Awake/OnEnable at the outermost Release.
        internal static int Hold()
        {
            hold++;
            return pending.Count;
        }

        internal static void Release(int mark)
        {
            hold--;
            if (hold > 0 || mark > pending.Count)
            {
                return;
            }
            List<Component> batch = pending.GetRange(mark, pending.Count - mark);
            pending.RemoveRange(mark, batch.Count);
            foreach (Component c in batch)
            {
                c.pending = false;
            }
            foreach (Component c in batch)
            {
                Activate(c);
            }
        }

        // Awake (once) and OnEnable, when the component is alive, active in hierarchy and not held.
        internal static void Activate(Component c)
        {
            if (c.pending || !Alive(c))
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.enabledCalled && Alive(c))
            {
                b.enabledCalled = true;
                Call(c, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (b.enabledCalled)
            {
                b.enabledCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool before)
        {
            bool after = go.activeInHierarchy;
            if (before == after)
            {
                return;
            }
            if (after)
            {
                Activated(go);
            }
            else
            {
                Deactivated(go);
            }
        }

        static void Activated(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Activate(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.owner.activeInHierarchy)
                {
                    Activated(child.owner);
                }
            }
        }

        static void Deactivated(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Disable(b);
                }
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.owner.activeSelf)
                {
                    Deactivated(child.owner);
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Deactivated(go);
                }
                DestroyTree(go);
                Transform p = go.transform.parentRef;
                if (p != null)
                {
                    RemoveRef(p.children, go.transform);
                }
            }
            else if (o is Transform t)
            {
                Debug.LogError("Destroying the Transform component is not allowed: " + t.name);
            }
            else if (o is Component c)
            {
                if (c is Behaviour b)
                {
                    Disable(b);
                }
                Kill(c);
                RemoveRef(c.owner.components, c);
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
            }
            if (c.awoken)
            {
                Call(c, "OnDestroy");
            }
            c.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Kill(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.owner);
            }
            go.destroyed = true;
        }

        // Internal lists are matched by reference, not by Unity's null rule of Object.Equals.
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0)
            {
                list.RemoveAt(i);
            }
        }

        static MethodInfo Message(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
                }
                messages[(type, name)] = m;
            }
            return m;
        }

        internal static void Call(Component c, string name)
        {
            if (!(c is MonoBehaviour))
            {
                return;
            }
            MethodInfo m = Message(c.GetType(), name);
            if (m != null)
            {
                Invoke(m, c, null);
            }
        }

        static void Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour && !c.destroyed)
                    {
                        received |= SendTo(c, name, value, hasValue);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
            }
        }

        // The most derived declaration of that name: a 1-parameter one when a fitting value is given (of
        // overloads, the one whose parameter fits), else a 0-parameter one (also called when a value is given).
        static bool SendTo(Component c, string name, object value, bool hasValue)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo none = null, one = null;
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0)
                    {
                        none = m;
                    }
                    else if (ps.Length == 1 && (one == null || hasValue && Fits(ps[0].ParameterType, value)))
                    {
                        one = m;
                    }
                }
                if (none == null && one == null)
                {
                    continue;
                }
                Type pt = one != null ? one.GetParameters()[0].ParameterType : null;
                if (one != null && hasValue && Fits(pt, value))
                {
                    Invoke(one, c, new[] { value });
                }
                else if (none != null)
                {
                    Invoke(none, c, null);
                }
                else
                {
                    Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name
                        + ": it requires a parameter of type " + pt.Name);
                }
                return true;
            }
            return false;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!Alive(owner))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { routine = routine, owner = owner };
            owner.routines.Add(co);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in mb.routines)
            {
                co.done = true;
            }
            mb.routines.Clear();
        }

        static void Step(Coroutine co)
        {
            co.steppedFrame = frame;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || co.done)
            {
                co.done = true;
                co.owner.routines.Remove(co);
                return;
            }
            object y = co.routine.Current;
            co.wait = y;
            if (y is WaitForSeconds w)
            {
                co.waitUntil = time + w.seconds;
            }
            else if (y is IEnumerator nested)
            {
                co.wait = StartCoroutine(co.owner, nested);
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.steppedFrame == frame)
            {
                return false;
            }
            switch (co.wait)
            {
                case WaitForSeconds w:
                    return time >= co.waitUntil - 1e-6;
                case Coroutine nested:
                    return nested.done;
                case WWW www:
                    return www.isDone;
                case AsyncOperation op:
                    return op.isDone;
                // Any other yielded value, including WaitForEndOfFrame and WaitForFixedUpdate,
                // resumes on the next frame here, unlike Unity, which resumes WaitForEndOfFrame at
                // the end of the same frame after rendering and WaitForFixedUpdate after the next
                // physics step.
                default:
                    return true;
            }
        }

        internal static void Frame(float dt)
        {
            frame++;
            time += dt;
            MonoBehaviour[] list = behaviours.ToArray();
            foreach (MonoBehaviour b in list)
            {
                if (!b.started && b.awoken && Runs(b))
                {
                    b.started = true;
                    // A Start declared to return IEnumerator only creates its iterator here and
                    // its body never runs, unlike Unity, which runs such a Start as a coroutine.
                    Call(b, "Start");
                }
            }
            // Only Start, Update and LateUpdate run each frame; FixedUpdate, which Unity calls on
            // its fixed time step, is never called by this stub.
            foreach (MonoBehaviour b in list)
            {
                if (b.started && Runs(b))
                {
                    Call(b, "Update");
                }
            }
            foreach (MonoBehaviour b in list)
            {
                if (b.started && Runs(b))
                {
                    Call(b, "LateUpdate");
                }
            }
            // Coroutines resume here, after LateUpdate, unlike Unity, which resumes yield null,
            // WaitForSeconds, WWW and nested coroutines after Update and before LateUpdate, so
            // code that depends on that order behaves differently here.
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && !Alive(co.owner))
                {
                    co.done = true;
                }
                if (!co.done && Ready(co))
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
            for (int i = 0; i < destroys.Count; i++)
            {
                if (destroys[i].Value <= time + 1e-6)
                {
                    Object o = destroys[i].Key;
                    destroys.RemoveAt(i--);
                    DestroyNow(o);
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(o => o.destroyed);
        }

        static bool Runs(MonoBehaviour b)
        {
            return Alive(b) && b.enabled;
        }
    }
}
