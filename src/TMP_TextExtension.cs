/*
 * Writes an unsigned number followed by a suffix into TextMeshPro text through one static
 * character buffer instead of a string. The suffix is written reversed and the digits
 * least-significant first, then the whole buffer is reversed.
 */
using TMPro;

static class TMP_TextExtension
{
    /// <summary>
    /// Digits and suffix must fit in 16 chars together. A uint has at most 10 digits, so a suffix
    /// over 6 chars can overflow the buffer.
    /// </summary>
    static char[] charArray = new char[16];
    static int index = 0;

    static void AppendReversed(in char[] postfix)
    {
        for (int i = postfix.Length - 1; i >= 0; i--)
        {
            charArray[index++] = postfix[i];
        }
    }
    static void AppendDigits(uint num)
    {
        if (num == 0)
        {
            charArray[index++] = '0';
            return;
        }
        while (num > 0)
        {
            charArray[index++] = (char)('0' + (num % 10));
            num /= 10;
        }
    }
    static void ReverseBuffer()
    {
        // Swaps mirrored pairs. With index 3, only positions 0 and 2 swap and the middle stays
        // put.
        for (int i = index / 2 - 1; i >= 0; i--)
        {
            int j = index - 1 - i;
            char temp = charArray[i];
            charArray[i] = charArray[j];
            charArray[j] = temp;
        }
    }

    /// <summary>
    /// Example: num 42 with suffix "%" builds "%24", which reverses to "42%", and index is 3.
    /// </summary>
    internal static void SetCharArray(this TMP_Text instance, in uint num, in char[] postfix)
    {
        AppendReversed(postfix);
        AppendDigits(num);
        ReverseBuffer();

        instance.SetCharArray(charArray, 0, index);
        // The index is shared static state and must be reset to 0 for the next call.
        index = 0;
    }
}
