/*
 * Two TextMesh Pro input validators that edit the text and caret position themselves and return
 * the accepted character, or the zero char for a rejected one. The digit validator appends any 0-9
 * character. The phone validator builds the pattern "(ddd) ddd-dddd", appending each digit with
 * its brackets, space or hyphen according to the current text length.
 */
using System;


namespace TMPro
{
    /// <summary>
    /// Example of an Input Validator to only allow digits from 0 to 9.
    /// </summary>
    [Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Check to make sure the character is a digit.
            if (ch >= '0' && ch <= '9')
            {
                // The digit is appended to the end and pos moves one past it, wherever pos was
                // before.
                text += ch;
                pos += 1;
                return ch;
            }

            // Non-digits leave text and pos untouched.
            return (char)0;
        }
    }



    /// <summary>
    /// Example of an Input Validator to validate text as a phone number.
    /// </summary>
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            UnityEngine.Debug.Log("Trying to validate...");
            
            // Check to make sure the character is a numeric digit.
            if (ch < '0' || ch > '9')
                return (char)0;
                       
            int length = text.Length;
            
            // Each iteration overwrites pos, so only the case where i equals length decides both
            // the appended text and the final pos. For example, empty text and '5' give "(5" with
            // pos 2, and "(555" with '1' gives "(555) 1" with pos 7.
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    case 0:
                        if (i == length)
                            text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        if (i == length)
                            text += ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == length)
                            text += ch;
                        pos = 3;
                        break;
                    case 3:
                        // At length 3 the third area digit also closes the bracket: "(55" plus '5'
                        // becomes "(555) " with pos 6.
                        if (i == length)
                            text += ch + ") ";
                        pos = 6;
                        break;
                    case 4:
                        if (i == length)
                            text += ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        if (i == length)
                            text += " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == length)
                            text += ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == length)
                            text += ch;
                        pos = 8;
                        break;
                    // At length 8 the digit is followed by the hyphen: "(555) 12" plus '3' becomes
                    // "(555) 123-" with pos 10.
                    case 8:
                        if (i == length)
                            text += ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == length)
                            text += "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        if (i == length)
                            text += ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == length)
                            text += ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == length)
                            text += ch;
                        pos = 13;
                        break;
                    // Length 13 takes the last digit and gives 14 characters. With longer text no
                    // case matches the final iteration, so pos ends at 14 and text gains nothing,
                    // though ch is still returned.
                    case 13:
                        if (i == length)
                            text += ch;
                        pos = 14;
                        break;
                }
            }

            return ch;
        }
    }
}
