using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

[assembly: AssemblyTrademark("")]
[assembly: AssemblyTitle("Utilities")]
[assembly: AssemblyDescription("A collection of utility classes and functions")]
[assembly: AssemblyCompany("Example Author")]
[assembly: AssemblyProduct("Utilities")]
[assembly: AssemblyCopyright("Copyright © Example Author 2011")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.2483.28301")]
[assembly: AssemblyFileVersion("1.0.0.0")]
