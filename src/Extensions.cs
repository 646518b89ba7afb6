/*
 * Copies a range of a float array into a new array; Array.Copy throws if the range overruns the
 * source.
 */
using System;

namespace Common {
    public static class Extensions {
        public static float[] SubArray(this float[] array, int offset, int length) {
            float[] subArray = new float[length];
            Array.Copy(array, offset, subArray, 0, length);
            return subArray;
        }
    }
}
