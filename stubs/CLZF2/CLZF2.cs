// Stand-in for the CLZF2 LZF library: a real LZF decompressor (Decompress only; nothing else is called).
using System.Collections.Generic;

/// <summary>
/// LZF: a control byte below 32 starts a run of ctrl + 1 literal bytes; any other starts a copy
/// of earlier output, (ctrl >> 5) + 2 bytes long (a 7 takes one more length byte), from
/// ((ctrl &amp; 31) &lt;&lt; 8) + next byte + 1 bytes back.
/// </summary>
public static class CLZF2
{
	public static byte[] Decompress(byte[] input)
	{
		List<byte> output = new List<byte>(input.Length * 2);
		int i = 0;
		while (i < input.Length)
		{
			int ctrl = input[i++];
			if (ctrl < 32)
			{
				for (int n = 0; n <= ctrl; n++)
					output.Add(input[i++]);
			}
			else
			{
				int length = ctrl >> 5;
				if (length == 7)
					length += input[i++];
				int from = output.Count - ((ctrl & 31) << 8) - input[i++] - 1;
				for (int n = 0; n < length + 2; n++)
					output.Add(output[from + n]);
			}
		}
		return output.ToArray();
	}
}
