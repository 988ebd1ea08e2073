/*
 * Returns a copy of a string with every character that char.IsControl reports removed, or returns
 * the input itself if the copy fails.
 */
using System;
using System.Text;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Utilities
{
	public class StringFunctions
	{
        public static string RemoveControlChars( string aString )
        {
            System.Text.StringBuilder outString = new System.Text.StringBuilder();
            char c;
            char[] charArray;
            int i;

            try
            {
                charArray = aString.ToCharArray();

                for (i = 0; i < charArray.Length; i++)
                {
                    c = charArray[i];
                    
                    // Tabs, CR and LF are control characters too, so "a\tb\r\n" becomes "ab".
                    if (char.IsControl(c) == false)
                    {
                       outString.Append( c ); 
                    }
                }
            }
            catch ( Exception ex )
            {
                // A null argument throws in ToCharArray and lands here, so null is returned.
                return aString;
            }

            return outString.ToString();
        }
	}
}
