// Stand-in for Android.Runtime: the JNI bridge (here the "VM" is .NET itself: a handle names a managed object or a
// copied array, and a method id names a method that is called by reflection), the attributes the bindings carry
// and the resource id manager of the generated Resource classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// The app's resource ids are the constants it was built with; there is no library to renumber them.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }

    public readonly struct JValue
    {
        public JValue(IntPtr value)
        {
            Value = value;
        }

        internal IntPtr Value { get; }
    }

    public static class JNIEnv
    {
        static readonly Dictionary<IntPtr, object> Refs = new Dictionary<IntPtr, object>();
        static readonly Dictionary<IntPtr, (Type Type, string Name, int Arity)> Methods = new Dictionary<IntPtr, (Type, string, int)>();
        static long _next;

        static IntPtr NewHandle() => new IntPtr(Interlocked.Increment(ref _next));

        internal static IntPtr Register(Java.Lang.Object obj)
        {
            var handle = NewHandle();
            lock (Refs)
            {
                Refs[handle] = new WeakReference(obj);
            }
            return handle;
        }

        static object Resolve(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                return null;
            }
            lock (Refs)
            {
                var value = Refs.TryGetValue(handle, out var v) ? v : throw new ArgumentException("Invalid JNI reference");
                return value is WeakReference weak ? weak.Target : value;
            }
        }

        /// <summary>
        /// A Java array is a copy of the managed one.
        /// </summary>
        public static IntPtr NewArray(char[] array)
        {
            if (array == null)
            {
                return IntPtr.Zero;
            }
            var handle = NewHandle();
            lock (Refs)
            {
                Refs[handle] = (char[])array.Clone();
            }
            return handle;
        }

        public static void CopyArray(IntPtr src, char[] dest) => Array.Copy((char[])Resolve(src), dest, dest.Length);

        public static void DeleteLocalRef(IntPtr handle)
        {
            lock (Refs)
            {
                if (handle != IntPtr.Zero && !(Refs.TryGetValue(handle, out var value) && value is WeakReference))
                {
                    Refs.Remove(handle);
                }
            }
        }

        /// <summary>
        /// The method of the class with the Java name and signature, e.g. "load", "(Ljava/io/InputStream;[C)V".
        /// </summary>
        public static IntPtr GetMethodID(IntPtr jclass, string name, string sig)
        {
            var type = ((Java.Lang.Class)Resolve(jclass)).Type;
            var parameters = sig.Substring(1, sig.IndexOf(')') - 1);
            var arity = 0;
            for (var i = 0; i < parameters.Length; i++)
            {
                while (parameters[i] == '[')
                {
                    i++;
                }
                if (parameters[i] == 'L')
                {
                    i = parameters.IndexOf(';', i);
                }
                arity++;
            }
            var id = NewHandle();
            lock (Methods)
            {
                Methods[id] = (type, char.ToUpperInvariant(name[0]) + name.Substring(1), arity);
            }
            return id;
        }

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            (Type Type, string Name, int Arity) method;
            lock (Methods)
            {
                method = Methods[jmethod];
            }
            var target = Resolve(jobject);
            var info = method.Type.GetMethods().First(m => m.Name == method.Name && m.GetParameters().Length == method.Arity);
            try
            {
                info.Invoke(target, parms.Select(p => Resolve(p.Value)).ToArray());
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    /// <summary>
    /// What every bound Java object is: here a managed object with its handle.
    /// </summary>
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public static class Extensions
    {
        /// <summary>
        /// Java's cast: the same object seen as another type it implements (InvalidCastException if it does not).
        /// </summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => (TResult)instance;
    }
}
