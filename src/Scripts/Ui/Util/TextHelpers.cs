using System;
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    public static class TextHelpers
    {
        /// <summary>
        /// Add a break line when a text has a "." character
        /// </summary>
        public static string AddLineBreaksOnText(string textToLineBreak)
        {
            // Splits on ". " and adds "<br><br>" after the sentences at even indices. For example,
            // "A. B. C" becomes "A. <br><br>B. C<br><br>".
            string[] sentences = textToLineBreak.Split(". ");
            if (!textToLineBreak.Contains("<br>")) // contruction test for manually done line separation
            {
                string textToReturn = "";
                for (int i = 0; i < sentences.Length; i++)
                {
                    textToReturn += sentences[i] + (i < sentences.Length - 1 ? ". " : "");
                    if (i % 2 == 0)
                    {
                        textToReturn += "<br><br>";
                    }
                }
                return textToReturn;
            }

            // Text that already contains "<br>" is returned unchanged.
            return textToLineBreak;
        }
    }
}
