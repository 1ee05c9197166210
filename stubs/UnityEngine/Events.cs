// Stand-in for the game engine's events (UnityEngine.Events): UnityAction delegates and UnityEvent with
// runtime listeners and persistent (inspector-wired) calls. Instantiate copies the persistent calls
// with their targets remapped; runtime listeners stay with the original, as in the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
        }

        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // Host only: wires a call the way the inspector does; the method (public or private) is found
        // by name and called with the given argument, or with the event's own argument, or with none.
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        internal UnityEventBase CloneRemapped(Func<Object, Object> remap)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (PersistentCall c in m_PersistentCalls)
            {
                copy.m_PersistentCalls.Add(new PersistentCall { target = c.target == null ? c.target : remap(c.target), methodName = c.methodName, argument = c.argument });
            }
            return copy;
        }

        protected void InvokePersistent(bool hasArg, object eventArg)
        {
            foreach (PersistentCall c in m_PersistentCalls.ToArray())
            {
                if (c.target == null)
                {
                    continue;
                }
                object arg = c.argument != null ? c.argument : eventArg;
                bool withArg = c.argument != null || hasArg;
                MethodInfo zero = null, one = null;
                for (Type t = c.target.GetType(); t != null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != c.methodName)
                        {
                            continue;
                        }
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 0 && zero == null)
                        {
                            zero = m;
                        }
                        else if (ps.Length == 1 && one == null && withArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
                        {
                            one = m;
                        }
                    }
                }
                if (one != null)
                {
                    one.Invoke(c.target, new object[] { arg });
                }
                else if (zero != null && c.argument == null)
                {
                    zero.Invoke(c.target, null);
                }
                else
                {
                    throw new MissingMethodException(c.target.GetType().Name, c.methodName);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }

        // Persistent calls run first, then runtime listeners; listeners added during the call wait
        // for the next Invoke.
        public void Invoke()
        {
            InvokePersistent(false, null);
            foreach (UnityAction a in m_Calls.ToArray())
            {
                a();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(true, arg0);
            foreach (UnityAction<T0> a in m_Calls.ToArray())
            {
                a(arg0);
            }
        }
    }
}
