/*
 * Returns the lower median by sorting the given array in place.
 */
using UnityEngine;

public static class MathUtils {

    public static T Median<T>(T[] numbers) where T : System.IComparable {
        System.Array.Sort(numbers);
        int middle = (numbers.Length - 1) / 2;
        return numbers[middle];
    }
}
