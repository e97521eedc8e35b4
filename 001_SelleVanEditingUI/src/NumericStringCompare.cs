/*
 * Orders strings naturally for sorting, comparing runs of digits by numeric value so "file2"
 * precedes "file10". The direction overloads call the two-argument Compare and negate it for
 * descending order. That method walks both strings with separate indexes and hands digit runs to
 * CompareNum, which finds each run's end with ScanNumEnd, compares the parsed values and moves
 * both indexes past the numbers through its ref parameters.
 */
using System;
using System.Linq;
using System.ComponentModel ;

namespace SelleVan.EditingUI
{
    class NumericStringCompare
    {
        public static int Compare(string s1, string s2, ListSortDirection? direction)
        {
            int r = Compare(s1, s2);

            if ((direction == ListSortDirection.Descending) && ( direction != null))
            {
                r *= -1;
            }

            return r;
        }

        public static int Compare(string s1, string s2, Common.MediaSortDirection direction)
        {
            int r = Compare(s1, s2);

            if (direction == Common.MediaSortDirection.Descending)
            {
                r *= -1;
            }

            return r;
        }

        /// <summary>
        /// Null sorts first, then empty, then strings whose first character is not a letter or
        /// digit, then a character-by-character walk decides.
        /// </summary>
        public static int Compare(string s1, string s2)
        {

            if (s1 == s2)
            {
                return 0;
            }

            if ((s1 == null) && (s2 == null))
            {
                return 0;
            }

            if (s1 == null)
            {
                return -1;
            }

            if (s2 == null)
            {
                return 1;
            }

            if (s1.Equals(string.Empty) && s2.Equals(string.Empty))
            {
                return 0;
            }
            else if (s1.Equals(string.Empty))
            {
                return -1;
            }
            else if (s2.Equals(string.Empty))
            {
                return 1;
            }

            // These flags test for a letter or digit, so "_x" sorts before both "a" and "1".
            bool s1isNumber = Char.IsLetterOrDigit(s1, 0);
            bool s2isNumber = Char.IsLetterOrDigit(s2, 0);

            if (s1isNumber && !s2isNumber)
            {
                return 1;
            }

            if (!s1isNumber && s2isNumber)
            {
                return -1;
            }

            int i1 = 0, i2 = 0;
            int r = 0;
            while (true)
            {
                bool c1 = Char.IsDigit(s1, i1);
                bool c2 = Char.IsDigit(s2, i2);

                if (!c1 && !c2)
                {
                    // Neither side is a digit: two letters compare ignoring case, two non-letters
                    // by character code, and a non-letter sorts before a letter.
                    bool letter1 = Char.IsLetter(s1, i1);
                    bool letter2 = Char.IsLetter(s2, i2);

                    if ((letter1 && letter2) || (!letter1 && !letter2))
                    {
                        if (letter1 && letter2)
                        {
                            r = (char.ToLower(s1[i1])).CompareTo(char.ToLower(s2[i2]));
                        }
                        else
                        {
                            r = (s1[i1]).CompareTo(s2[i2]);
                        }

                        if (r != 0)
                        {
                            return r;
                        }
                    }
                    else if (!letter1 && letter2)
                    {
                        return -1;
                    }
                    else if (letter1 && !letter2)
                    {
                        return 1;
                    }
                }
                else if (c1 && c2)
                {
                    // Equal values such as "07" and "7" give 0, and the walk continues after each
                    // number.
                    r = CompareNum(s1, ref i1, s2, ref i2);
                    if (r != 0) return r;
                }
                else if (c1)
                {
                    // A digit sorts before any non-digit at the same position, so "a1" precedes
                    // "ab".
                    return -1;
                }
                else if (c2)
                {
                    return 1;
                }

                i1++; 
                i2++;

                // When one string runs out first and everything compared so far matched, the
                // shorter sorts first, e.g. "ab" before "abc".
                if (i1 >= s1.Length && i2 >= s2.Length)
                {
                    return 0;
                }
                else if (i1 >= s1.Length)
                {
                    return -1;
                }
                else if (i2 >= s2.Length)
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// Both indexes point at digits on entry; compares the numbers there by value, so "2"
        /// versus "10" gives -1.
        /// </summary>
        private static int CompareNum(string s1, ref int i1, string s2, ref int i2)
        {
            if (s1 == s2)
            {
                return 0;
            }

            int nzEnd1 = i1, nzEnd2 = i2;                 // End (exclusive) of number sequence
            ScanNumEnd(s1, i1, ref nzEnd1);
            ScanNumEnd(s2, i2, ref nzEnd2);

            int start = i1;
            // Leave each index on its number's last character so the caller's increment lands just
            // past it; the two numbers may differ in length.
            i1 = nzEnd1 - 1;
            int starti2 = i2;
            i2 = nzEnd2 - 1;

            string val1 = s1.Substring(start, nzEnd1 - start);
            string val2 = s2.Substring(starti2, nzEnd2 - starti2);

            double l1 = 0;
            double l2 = 0;
            bool bConv = true;

            if (!String.IsNullOrEmpty(val1))
            {
                if (Double.TryParse(val1, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out l1) == false)
                {
                    bConv = false;
                }
            }

            if (!String.IsNullOrEmpty(val2))
            {
                if (Double.TryParse(val2, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out l2) == false)
                {
                    bConv = false;
                }
            }

            // Text that does not parse, such as "1.2.3", falls back to a string comparison of the
            // two number texts.
            if (!bConv)
            {
               return val1.CompareTo(val2);                 
            }

            return l1.CompareTo(l2);
        }

        /// <summary>
        /// Sets end to the exclusive end of the digit run at start, taking a dot only when a digit
        /// follows; "v1.5a" from index 1 gives 4.
        /// </summary>
        private static void ScanNumEnd(string s, int start, ref int end)
        {
            end = start;

            while (char.IsDigit(s, end) || ((s[end].Equals('.')) && ((end + 1 < s.Length) && (char.IsDigit(s, end + 1)))))
            {
                end++;
                if (end >= s.Length)
                {
                    return;
                }
            }
        }
    }
}
