// Stand-in for the Unity engine: NativeArray, a plain managed array here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator { Temp = 2 }
    public enum NativeArrayOptions { ClearMemory = 1 }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        internal T[] dizi;

        /// <summary>
        /// The allocator is ignored; the stub allocates a managed array.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            dizi = new T[length];
        }

        public int Length => dizi.Length;
        public T this[int i] { get => dizi[i]; set => dizi[i] = value; }
        public void Dispose() { dizi = null; }
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)dizi).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
