// Stand-in for the Java runtime as Xamarin.Android binds it (Java.Lang, Java.Util, Java.Util.Concurrent,
// Java.IO): only the types and members that the app uses, each doing its plain .NET equivalent.
using System;
using System.Collections;

namespace Java.Lang
{
    public class Class
    {
        public string Name { get; }
        public Class(string pName) { Name = pName; }
        public static Class FromType(Type pType) => new Class(pType.FullName);
    }

    public class Object : IDisposable
    {
        object mValue;
        public Object() { }
        internal Object(object pValue) { mValue = pValue; }

        public virtual Class Class
        {
            get
            {
                var lActivity = (Android.App.ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(Android.App.ActivityAttribute));
                return new Class(lActivity?.Name ?? GetType().FullName);
            }
        }

        /// <summary>
        /// Does nothing in this stub, while Xamarin.Android's Dispose releases the object's Java
        /// peer reference.
        /// </summary>
        public void Dispose() { }
        public override string ToString() => mValue?.ToString() ?? base.ToString();

        public static implicit operator Object(string pValue) => pValue == null ? null : new String(pValue);
        public static implicit operator Object(int pValue) => new Integer(pValue);
        public static implicit operator Object(bool pValue) => new Object(pValue);
        public static implicit operator Object(Object[] pValue) => pValue == null ? null : new Object(pValue);
        public static explicit operator string(Object pValue) => pValue?.ToString();
        public static explicit operator int(Object pValue) => Convert.ToInt32(pValue.mValue);
        internal object Value => mValue;
    }

    public sealed class String : Object
    {
        public String(string pValue) : base(pValue) { }
    }

    public sealed class Integer : Object
    {
        public Integer(int pValue) : base(pValue) { }
        public int IntValue() => (int)Value;
        public static Integer ValueOf(int pValue) => new Integer(pValue);
    }

    public static class Long
    {
        public static int Signum(long pValue) => System.Math.Sign(pValue);
    }

    public static class Math
    {
        public static float Max(float a, float b) => System.Math.Max(a, b);
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string pMessage, System.Exception pInner = null) : base(pMessage, pInner) { }
        public void PrintStackTrace() => Console.Error.WriteLine(this);
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string pMessage, System.Exception pInner = null) : base(pMessage, pInner) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string pMessage, System.Exception pInner = null) : base(pMessage, pInner) { }
    }

    public class InterruptedException : Exception { }
    public class NullPointerException : RuntimeException { public NullPointerException() : base("null") { } }
    public class IllegalStateException : RuntimeException { public IllegalStateException(string pMessage) : base(pMessage) { } }

    public class Thread : Object
    {
        System.Threading.Thread mThread;
        public virtual void Run() { }
        public void Start()
        {
            // The stub runs Run on a .NET background thread, which does not keep the process
            // alive. A Java thread started from a non-daemon thread is itself non-daemon, and it
            // does keep the process alive.
            mThread = new System.Threading.Thread(Run) { IsBackground = true };
            mThread.Start();
        }
        public bool IsAlive => mThread != null && mThread.IsAlive;
    }
}

namespace Java.Util
{
    public interface IComparator
    {
        int Compare(Java.Lang.Object lhs, Java.Lang.Object rhs);
    }

    public static class Collections
    {
        static Java.Lang.Object Pick(ICollection pItems, IComparator pComparator, int pSign)
        {
            Java.Lang.Object lBest = null;
            foreach (Java.Lang.Object lItem in pItems)
            {
                // On an empty collection this gives null, where Java's Collections.min and max
                // throw NoSuchElementException. On ties the first item is kept, as in Java.
                if (lBest == null || System.Math.Sign(pComparator.Compare(lItem, lBest)) == pSign)
                {
                    lBest = lItem;
                }
            }
            return lBest;
        }
        public static Java.Lang.Object Min(ICollection pItems, IComparator pComparator) => Pick(pItems, pComparator, -1);
        public static Java.Lang.Object Max(ICollection pItems, IComparator pComparator) => Pick(pItems, pComparator, 1);
    }

    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid mGuid;
        UUID(Guid pGuid) { mGuid = pGuid; }
        public static UUID RandomUUID() => new UUID(Guid.NewGuid());
        public override string ToString() => mGuid.ToString();
    }
}

namespace Java.Util.Concurrent
{
    public enum TimeUnit { Milliseconds }

    public class Semaphore : Java.Lang.Object
    {
        readonly System.Threading.SemaphoreSlim mSemaphore;
        public Semaphore(int pPermits) { mSemaphore = new System.Threading.SemaphoreSlim(pPermits); }
        public void Acquire() => mSemaphore.Wait();
        public bool TryAcquire(long pTimeout, TimeUnit pUnit) => mSemaphore.Wait(TimeSpan.FromMilliseconds(pTimeout));
        public void Release() => mSemaphore.Release();
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public string AbsolutePath { get; }
        public File(string pPath) { AbsolutePath = System.IO.Path.GetFullPath(pPath); }
        public File(File pParent, string pChild) : this(System.IO.Path.Combine(pParent.AbsolutePath, pChild)) { }
        public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
        /// <summary>
        /// Returns true when the directory already existed, since CreateDirectory still yields it.
        /// Java's mkdirs returns true only when it created the directory.
        /// </summary>
        public bool Mkdirs() => System.IO.Directory.CreateDirectory(AbsolutePath).Exists;
        public override string ToString() => AbsolutePath;
    }
}
