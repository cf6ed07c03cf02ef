/*
 * Holds a string in two encoded forms and checks that they still agree. Set stores each character
 * shifted down by one, plus a pair of ints offset up and down by a fresh random value. The value
 * getter undoes the shift, and IsValid confirms that both ints recover that same character.
 */
using System;
using UnityEngine;

public class MAAH
{
    [NonSerialized]
    int[] valueCharsAsInts = null;
    [NonSerialized]
    int charIntRand = 0;
    char[] value2 = null;

    public MAAH(string newValue)
    {
        Set(newValue);
    }

    public string value
    {
        get
        {
            if (value2 == null)
                return null;
            string result = string.Empty;
            char[] chars = new char[value2.Length];
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)(value2[i] + 1);

            result = new string(chars);
            chars = null;
            return result;
        }
    }

    public bool IsValid()
    {
        // The int array holds two entries per character: the first half stores char + rand, the
        // second half char − rand.
        int strLen = valueCharsAsInts.Length / 2;

        if (strLen != value2.Length)
            return false;

        string valStr = value;

        for (int i = 0; i < strLen; i++)
        {
            char c = valStr[i];
            int valid = (int)c;
            int val1 = valueCharsAsInts[i];
            int val2 = valueCharsAsInts[i + strLen];
            int expectedVal1 = val1 - charIntRand;
            int expectedVal2 = val2 + charIntRand;

            // Both halves must decode to the same code, and that code must equal the decoded char;
            // for example 1065 − 1000 and −935 + 1000 both give 65.
            if (expectedVal1 != expectedVal2)
                return false;

            if (valid != expectedVal1)
                return false;
        }

        return true;
    }

	public void Set(string newValue)
	{
		value2 = new char[newValue.Length];
        valueCharsAsInts = new int[newValue.Length * 2];
        // The range is halved so that char ± rand stays within int. For example 'A' (65) with rand
        // 1000 is stored as 64, 1065 and −935.
        charIntRand = UnityEngine.Random.Range(int.MinValue / 2, int.MaxValue / 2);
        for (int i = 0; i < newValue.Length; i++)
        {
            value2[i] = (char)(newValue[i] - 1);
            valueCharsAsInts[i] = ((int)newValue[i]) + charIntRand;
            valueCharsAsInts[i + newValue.Length] = ((int)newValue[i]) - charIntRand;
        }
	}
}
