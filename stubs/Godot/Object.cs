// Stand-in for the Godot 3 engine's C# API: Object, signals and the base resource types.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Godot
{
    [AttributeUsage(AttributeTargets.Delegate)]
    public class SignalAttribute : Attribute
    {
    }

    public enum Error
    {
        Ok = 0,
        FileNotFound = 7,
        ParseError = 43
    }

    public class Object
    {
        private class Connection
        {
            public string Signal;
            public Object Target;
            public string Method;
            public Collections.Array Binds;
        }

        private List<Connection> _connections = new List<Connection>();

        internal bool IsFreed { get; private set; }

        public Error Connect(string signal, Object target, string method, Collections.Array binds = null, uint flags = 0)
        {
            // Flags are ignored and a repeated connection is added again here, so the method runs
            // twice; Godot rejects a duplicate connection with an error.
            _connections.Add(new Connection { Signal = signal, Target = target, Method = method, Binds = binds });
            return Error.Ok;
        }

        /// <summary>
        /// Calls every connected method by name with the signal's arguments followed by the binds.
        /// </summary>
        public void EmitSignal(string signal, params object[] args)
        {
            _connections.RemoveAll(inItem => inItem.Target == null || inItem.Target.IsFreed);
            foreach (var tmpConnection in _connections.ToArray())
            {
                if (tmpConnection.Signal != signal || tmpConnection.Target.IsFreed)
                    continue;
                var tmpArgs = new List<object>(args ?? new object[0]);
                if (tmpConnection.Binds != null)
                    tmpArgs.AddRange(tmpConnection.Binds);
                var tmpMethod = _findMethod(tmpConnection.Target.GetType(), tmpConnection.Method, tmpArgs.Count);
                // A target without a matching method throws here and skips the remaining
                // connections; Godot prints an error instead.
                if (tmpMethod == null)
                    throw new MissingMethodException(tmpConnection.Target.GetType().Name, tmpConnection.Method);
                try
                {
                    tmpMethod.Invoke(tmpConnection.Target, tmpArgs.ToArray());
                }
                catch (TargetInvocationException tmpException)
                {
                    ExceptionDispatchInfo.Capture(tmpException.InnerException).Throw();
                }
            }
        }

        private static MethodInfo _findMethod(Type inType, string inName, int inArgCount)
        {
            for (var tmpType = inType; tmpType != null; tmpType = tmpType.BaseType)
            {
                foreach (var tmpMethod in tmpType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (tmpMethod.Name == inName && tmpMethod.GetParameters().Length == inArgCount)
                        return tmpMethod;
                }
            }
            return null;
        }

        public virtual void Free()
        {
            IsFreed = true;
            _connections.Clear();
        }

        public virtual void _Notification(int what)
        {
        }
    }

    public class Reference : Object
    {
    }

    public class Resource : Reference
    {
        public string ResourcePath { get; set; } = "";
    }

    public class MainLoop : Object
    {
    }

    public class NodePath
    {
        private readonly string _path;

        public NodePath(string path)
        {
            _path = path;
        }

        public static implicit operator NodePath(string path)
        {
            return new NodePath(path);
        }

        public override string ToString()
        {
            return _path;
        }
    }
}
