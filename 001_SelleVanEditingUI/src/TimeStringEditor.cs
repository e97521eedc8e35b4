/*
 * Text box for timecodes that limits typing to digits, signs and colons and turns committed text
 * into a frame count stored in Value using FrameRate. OnTextInput accepts or rejects each
 * keystroke by looking at the last character left once the selection is removed. SetTextToValue,
 * which the base class calls on commit, treats a leading '+' or '-' as a relative change and
 * anything else as an absolute value. Colon-separated text goes through ParseColonNumberString,
 * while a plain run of digits is read in pairs from the right by ParseInputTimeToFrameCount; both
 * end in GetSuitableFrameCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleVan.EditingUI
{
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Win32;
    using SelleVan.Common;

    public class TimeStringEditor : StringEditor
    {
        /// <summary>
        /// Every character of committed text must be in this list, or the commit is ignored.
        /// </summary>
        List<char> filterChars = new List<char> { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '-', '+', ':' };

        public TimeStringEditor()
        { 
            
        }

        
        #region DependencyProperty

        public static readonly DependencyProperty FrameRateProperty =
           DependencyProperty.Register("FrameRate", typeof(double), typeof(TimeStringEditor), new FrameworkPropertyMetadata((double)0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        
        #endregion  DependencyProperty

        
        public double FrameRate
        {
            get { return (double)GetValue(FrameRateProperty); }
            set { SetValue(FrameRateProperty, value); }
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            if (e.Text.Length < 1)
            {
                return;
            }

            // The character tested is the end of the remaining text, not the one before the caret,
            // so with "12" a sign cannot be typed anywhere; a sign is only accepted when the
            // remaining text is empty.
            string strDelSel = this.Text.Remove(this.SelectionStart, this.SelectionLength);
            int n = strDelSel.Length;

            // Only the first character of the composition is checked, although the whole
            // composition is passed on when accepted.
            char cTmp = e.Text[0];

            if (!this.ValidateChar(cTmp))
            {
                return;
            }


            if (strDelSel.Length > 0)
            {
                char cLast = strDelSel[n - 1];
                // After a sign, another sign is rejected; a digit or a colon is accepted.
                if (cLast == '+' || cLast == '-')
                {
                    if (cTmp == '+' || cTmp == '-')
                    {
                        return;
                    }
                    else
                    {
                        base.OnTextInput(e);
                        return;
                    }

                }
                else if (this.IsNumber(cLast))
                {
                    {
                        if (this.IsNumber(cTmp) || ':' == cTmp)
                        {
                            base.OnTextInput(e);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else if (':' == cLast)
                {
                    // After a colon only a digit is accepted, so "::" cannot be typed.
                    if (this.IsNumber(cTmp))
                    {
                        base.OnTextInput(e);
                        return;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                base.OnTextInput(e);
                return;
            }

        }


        /// <summary>
        /// Empty text leaves Value unchanged, and one character outside filterChars cancels the
        /// whole commit.
        /// </summary>
        protected override void SetTextToValue(string str)
        {
            if (str.Length < 1)
            {
                return;
            }

            foreach (char cTMP in str)
            {
                if (!this.ValidateChar(cTMP))
                {
                    return;
                }
            }

            if (str[0] == '+')
            {
                string strTMP = str.Substring(1);
                if (this.IsColonNumberString(strTMP))
                {
                    // Relative change: with Value 100 and FrameRate 25, "+1:00" adds 25 frames for
                    // 125; the Value setter drops the change if the result falls outside Minimum
                    // and Maximum.
                    this.Value += this.ParseColonNumberString(strTMP, this.FrameRate);
                }
                return;
            }
            else if (str[0] == '-')
            {
                string strTMP = str.Substring(1);
                if (this.IsColonNumberString(strTMP))
                {
                    this.Value -= this.ParseColonNumberString(strTMP, this.FrameRate);
                }
                return;
            }
            else if (str[0] == ':')
            {
                // A leading colon gives an empty first field that counts as zero, so ":10" is 10
                // frames.
                if (this.IsColonNumberString(str))
                {
                    this.Value = this.ParseColonNumberString(str, this.FrameRate);
                }
                return;
            }
            else if (this.IsNumber(str[0]))
            {
                if (this.IsColonNumberString(str))
                {
                    this.Value = this.ParseColonNumberString(str, this.FrameRate);
                }
                return;
            }
            return;
        }

        private bool ValidateChar(char c)
        {
            return this.filterChars.Contains(c);
        }

        private bool IsNumber(char c)
        {
            int nOut = 0;
            return int.TryParse(c.ToString(), out nOut);
        }

        /// <summary>
        /// An empty string counts as valid, so a lone "+" or "-" goes on to be parsed as zero.
        /// </summary>
        private bool IsColonNumberString(string str)
        {
            if (str.Length > 0)
            {
                foreach (char cTmp in str)
                {
                    if (cTmp != ':')
                    {
                        if (!this.IsNumber(cTmp))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            return true;
        }

        /// <summary>
        /// Parse the string which has the format like hh:mm:ss:ff or ff
        /// </summary>
        /// <param name="str">hh : mm : ss : ff</param>
        /// <returns>Frame count</returns>
        private double ParseColonNumberString(string str, double frameRate)
        {
            //hh:mm:ss:ff
            int[] frameArray = new int[4] { 0, 0, 0, 0 };

            // Fields are read from the right into frames, seconds, minutes and hours; at 25 fps
            // "1:02:03:04" is 4 + 3*25 + 2*1500 + 1*90000 = 93079. Beyond four fields the leftmost
            // are ignored, and a field too large for int makes int.Parse throw.
            string[] strArray = str.Split(':');
            double dTotalFrame = 0;
            if (strArray.Length == 1)
            {
                return ParseInputTimeToFrameCount(strArray[0], frameRate);
            }
            else if (strArray.Length > 1)
            {
                for (int i = strArray.Length - 1; i >= 0; --i)
                {
                    if (string.IsNullOrEmpty(strArray[i]))
                    {
                        frameArray[strArray.Length - 1 - i] = 0;
                    }
                    else
                    {
                        frameArray[strArray.Length - 1 - i] = int.Parse(strArray[i]);
                    }


                    if (strArray.Length - 1 - i == 3)
                    {
                        break;
                    }
                }
                dTotalFrame = frameArray[0] + frameArray[1] * frameRate + frameArray[2] * 60 * frameRate + frameArray[3] * 60 * 60 * frameRate;

            }
            return GetSuitableFrameCount(dTotalFrame, frameRate);
        }

        private long ParseInputTimeToFrameCount(string inputTime, double frameRate)
        {

            // Digits are taken in pairs from the right: the last pair is frames, then each earlier
            // pair is worth 60 to the power i seconds of frames. At 25 fps "10203" gives "03" = 3,
            // "02" = 2*25 = 50 and "1" = 1*60*25 = 1500, for 1553; pairs are not limited, so "99"
            // is 99 frames.
            double lTotalFrame = 0;
            int count = inputTime.Length - 1;
            int i = 0;
            string strTmp = null;
            for (; count >= 0; count -= 2)
            {
                if (count - 1 >= 0)
                {
                    strTmp = inputTime.Substring(count - 1, 2);
                }
                else
                {
                    strTmp = inputTime[count].ToString();
                }

                if (count == inputTime.Length - 1)
                {
                    lTotalFrame += long.Parse(strTmp);
                }
                else
                {
                    lTotalFrame += long.Parse(strTmp) * (Math.Pow(60, i) * frameRate);
                    i++;
                }
            }
            return GetSuitableFrameCount(lTotalFrame, frameRate);
        }

        private long GetSuitableFrameCount(double frameCount, double frameRate)
        {
            // The result is always either the ceiling or the truncation of frameCount. At 25 fps,
            // 10.4 rounds up to 11, which splits into 0 whole seconds and 11 frames; 11 exceeds
            // 10.4, so 10 is returned. A whole 100 splits into 4 and 0, and 100 is kept.
            long dTotalFrame = (long)Math.Ceiling(frameCount);
            uint nMinutes = (uint)(dTotalFrame / frameRate);
            uint nSecond = (uint)(dTotalFrame - nMinutes * frameRate);

            if (nMinutes * frameRate + nSecond > frameCount)
            {
                return (long)frameCount;
            }
            return dTotalFrame;
        }


    }
}
