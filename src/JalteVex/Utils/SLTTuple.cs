/*
 * Holds two typed values as First and Second, fixed at construction.
 */
namespace JalteVex.Utils
{
    public class SLTTuple<T1, T2>
    {
        public SLTTuple(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; private set; }

        public T2 Second { get; private set; }
    }
}
