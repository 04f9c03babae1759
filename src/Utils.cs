/*
 * Returns length characters each drawn by UnityEngine.Random from the 62 ASCII letters and digits;
 * length 0 gives an empty string.
 */
using System;
using System.Linq;

public class Utils {

    public static string RandomString(int length) {
        var chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789abcdefghijklmnopqrstuvwxyz";
        var stringChars = Enumerable.Repeat(chars, length)
            .Select(s => s[UnityEngine.Random.Range(0, s.Length)]).ToArray();
        return new string(stringChars);
    }
}
