// Stand-in for UnityEngine's AndroidJavaClass/AndroidJavaObject (Unity is the host and is not here): a Java class
// name finds the C# stand-in registered with Host.RegisterNative and its methods are called by name; a class with
// no registered native logs the call and answers default.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        readonly object target;
        readonly string className;

        internal AndroidJavaObject(object target, string className)
        {
            this.target = target;
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Result<ReturnType>(Invoke(methodName, args));
        }

        static ReturnType Result<ReturnType>(object value)
        {
            if (typeof(ReturnType) == typeof(AndroidJavaObject))
            {
                AndroidJavaObject wrapped = value as AndroidJavaObject;
                return (ReturnType)(object)(wrapped ?? new AndroidJavaObject(value, value == null ? "null" : value.GetType().Name));
            }
            if (value == null)
            {
                return default(ReturnType);
            }
            return value is ReturnType r ? r : (ReturnType)Convert.ChangeType(value, typeof(ReturnType));
        }

        object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            if (target != null)
            {
                foreach (MethodInfo m in target.GetType().GetMethods(Any))
                {
                    if (m.Name == methodName && Fits(m.GetParameters(), args))
                    {
                        try
                        {
                            return m.Invoke(m.IsStatic ? null : target, args);
                        }
                        catch (TargetInvocationException e)
                        {
                            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                    }
                }
            }
            // Unity throws when the Java class or method is not found; here the call is only
            // logged, and CallStatic<T> then returns default(T) (or a wrapper around null when T
            // is AndroidJavaObject).
            Debug.Log("AndroidJavaObject: no native " + className + "." + methodName + "(" + args.Length + " args)");
            return null;
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < ps.Length; i++)
            {
                if (!Engine.Fits(ps[i].ParameterType, args[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unity's Dispose releases the Java reference; this one does nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Host.Native(className), className)
        {
        }
    }
}
