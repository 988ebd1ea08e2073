// Stand-in for Microsoft.VisualBasic.Strings and CompareMethod: only the members that
// Utilities calls, with Visual Basic's rules (1-based positions, 0 for "not found",
// CompareMethod.Text case-insensitive, a null string taken as empty).
using System;
using System.Globalization;

namespace Microsoft.VisualBasic
{
    public enum CompareMethod
    {
        Binary = 0,
        Text = 1
    }

    public static class Strings
    {
        public static string Format(object Expression, string Style)
        {
            // Style goes straight to ToString, so Visual Basic's named formats such as "Currency"
            // or "Yes/No" are not translated as Strings.Format translates them.
            IFormattable formattable = Expression as IFormattable;
            if (formattable != null)
                return formattable.ToString(Style, CultureInfo.CurrentCulture);
            return Expression == null ? "" : Expression.ToString();
        }

        public static string LCase(string Value)
        {
            return Value == null ? null : Value.ToLower(CultureInfo.CurrentCulture);
        }

        public static int InStr(string String1, string String2, CompareMethod Compare)
        {
            return InStr(1, String1, String2, Compare);
        }

        public static int InStr(int Start, string String1, string String2, CompareMethod Compare)
        {
            if (Start < 1)
                throw new ArgumentException("Argument 'Start' must be greater than zero.", "Start");
            String1 = String1 ?? "";
            if (Start > String1.Length)
                return 0;
            if (String.IsNullOrEmpty(String2))
                return Start;
            StringComparison comparison = Compare == CompareMethod.Text ? StringComparison.CurrentCultureIgnoreCase : StringComparison.Ordinal;
            return String1.IndexOf(String2, Start - 1, comparison) + 1;
        }

        public static string Mid(string str, int Start)
        {
            return Mid(str, Start, Int32.MaxValue);
        }

        public static string Mid(string str, int Start, int Length)
        {
            if (Start < 1)
                throw new ArgumentException("Argument 'Start' must be greater than zero.", "Start");
            if (Length < 0)
                throw new ArgumentException("Argument 'Length' must be greater or equal to zero.", "Length");
            str = str ?? "";
            if (Start > str.Length)
                return "";
            return str.Substring(Start - 1, Math.Min(Length, str.Length - Start + 1));
        }

        public static string Left(string str, int Length)
        {
            if (Length < 0)
                throw new ArgumentException("Argument 'Length' must be greater or equal to zero.", "Length");
            str = str ?? "";
            return Length >= str.Length ? str : str.Substring(0, Length);
        }

        public static string Replace(string Expression, string Find, string Replacement, int Start, int Count, CompareMethod Compare)
        {
            if (Count < -1)
                throw new ArgumentException("Argument 'Count' must be greater or equal to -1.", "Count");
            if (Start < 1)
                throw new ArgumentException("Argument 'Start' must be greater than zero.", "Start");
            // A null or empty Expression, or a Start past its end, gives "" here, where Visual
            // Basic's Replace returns Nothing.
            Expression = Mid(Expression, Start);
            if (String.IsNullOrEmpty(Find) || Count == 0)
                return Expression;

            StringComparison comparison = Compare == CompareMethod.Text ? StringComparison.CurrentCultureIgnoreCase : StringComparison.Ordinal;
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            int position = 0;
            int found;
            while (Count != 0 && (found = Expression.IndexOf(Find, position, comparison)) >= 0)
            {
                result.Append(Expression, position, found - position).Append(Replacement);
                position = found + Find.Length;
                if (Count > 0)
                    Count--;
            }
            return result.Append(Expression, position, Expression.Length - position).ToString();
        }

        public static int Len(string Expression)
        {
            return Expression == null ? 0 : Expression.Length;
        }
    }
}
