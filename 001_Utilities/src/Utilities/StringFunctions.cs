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
            short i;

            try
            {
                charArray = aString.ToCharArray();

                int loopTo = checked((short)(charArray.Length - 1));
                for (i = 0; i <= loopTo; i = checked((short)(i + 1)))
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
