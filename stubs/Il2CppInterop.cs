// Stand-in for Il2CppInterop: each object's Pointer is its own, as a native address would be.
using System.Collections.ObjectModel;

namespace Il2CppInterop.Runtime.InteropTypes
{
    public class Il2CppObjectBase
    {
        static long next;
        public nint Pointer { get; }=(nint)Interlocked.Increment(ref next);
        public T TryCast<T>() where T : Il2CppObjectBase => this as T;
    }
}

namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
    public class Il2CppArrayBase<T>(T[] items) : ReadOnlyCollection<T>(items) { public int Length => Count; }
}
