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
            string functionReturnValue = null;
            System.Text.StringBuilder outString = new System.Text.StringBuilder();
            char c;
            char[] charArray;
            int i;

            try
            {
                charArray = aString.ToCharArray();

                int loopTo = charArray.Length - 1;
                for (i = 0; i <= loopTo; i++)
                {
                    c = charArray[i];
                    
                    if (char.IsControl(c) == false)
                    {
                       outString.Append( c ); 
                    }
                }
            }
            catch ( Exception ex )
            {
                functionReturnValue = aString;
                return functionReturnValue;
            }

            return new string(Conversions.ToCharArrayRankOne( outString.ToString()));
        }
	}
}
