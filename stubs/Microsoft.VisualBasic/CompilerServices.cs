// Stand-in for Microsoft.VisualBasic.CompilerServices: only what Utilities calls.
using System;
using System.Globalization;

namespace Microsoft.VisualBasic.CompilerServices
{
    public static class Operators
    {
        public static int CompareString(string Left, string Right, bool TextCompare)
        {
            // Text compare ignores case only here; Visual Basic also ignores kana type and width.
            int result = TextCompare
                ? String.Compare(Left ?? "", Right ?? "", CultureInfo.CurrentCulture, CompareOptions.IgnoreCase)
                : String.CompareOrdinal(Left ?? "", Right ?? "");
            return Math.Sign(result);
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class DesignerGeneratedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class StandardModuleAttribute : Attribute
    {
    }
}
