/*
 * Two TextMeshPro custom validators that accept only digits typed into an input field. Each
 * Validate receives the current text and caret position by reference and may rewrite both. It
 * returns the accepted character, or (char)0 without changing the text. The digit validator
 * appends the digit, and the phone validator appends it and inserts the punctuation of a (XXX)
 * XXX-XXXX layout based on the current text length.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TMPro
{

    /// <summary>
    /// Custom Character input validator to allow only to input numeric values.
    /// </summary>
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {

        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                // The digit is appended at the end rather than at pos, and pos moves forward by
                // one.
                text = text + ch.ToString();
                ++pos;
                return ch;
            }
            return (char)0;
        }



    }

    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            // Non-digits are rejected before the text or the caret is touched.
            if (ch < '0' || ch > '9') return (char)0;
            int len = text.Length;
            // Every case from 0 to len runs and sets pos, but only the case equal to len changes
            // the text. One digit is added per call, and pos ends at the value for that length.
            // Typing 5551234567 builds "(5", then "(555) ", then "(555) 123-", and finally "(555)
            // 123-4567" with pos 14.
            for (int i = 0; i <= len; i++)
            {
                switch (i)
                {
                    case 0:
                        if (i == len)
                        {
                            text = "(" + ch;
                        }
                        pos = 2;
                        break;
                    // Lengths 1, 4, 5 and 9 occur only after text is deleted. For example, "(555"
                    // of length 4 gets ") " added before the digit.
                    case 1:
                        if (i == len)
                        {
                            text = text + ch;
                        }
                        pos = 2;
                        break;
                    case 2:
                        if (i == len)
                        {
                            text = text + ch;
                        }
                        pos = 3;
                        break;
                    case 3:
                        if (i == len)
                        {
                            text = text + ch + ") ";
                        }
                        pos = 6;
                        break;
                    case 4:
                        if (i == len)
                        {
                            text = text + ") " + ch;
                        }
                        pos = 7;
                        break;
                    case 5:
                        if (i == len)
                        {
                            text = text + " " + ch;
                        }
                        pos = 7;
                        break;
                    case 6:
                        if (i == len)
                        {
                            text = text + ch;
                        }
                        pos = 7;
                        break;
                    case 7:
                        if (i == len)
                        {
                            text = text + ch;
                        }
                        pos = 8;
                        break;
                    case 8:
                        if (i == len)
                        {
                            text = text + ch + "-";
                        }
                        pos = 10;
                        break;
                    case 9:
                        if (i == len)
                        {
                            text = text + "-" + ch;
                        }
                        pos = 11;
                        break;
                    case 10:
                        if (i == len)
                        {
                            text = text + ch;
                        }
                        pos = 11;
                        break;
                    case 11:
                        if (i == len)
                        {
                            text = text + ch;
                        }
                        pos = 12;
                        break;
                    case 12:
                        if (i == len)
                        {
                            text = text + ch;
                        }
                        pos = 13;
                        break;
                    case 13:
                        if (i == len)
                        {
                            text = text + ch;
                        }
                        pos = 14;
                        break;
                    // At length 14 or more no case matches, so the text is unchanged, pos keeps
                    // the value 14 set by case 13, and the digit is still returned.
                    default:
                        break;
                }
            }

            return ch;
        }
    }
}
