namespace Utilities.My
{
	using Microsoft.VisualBasic.Devices;

	[System.CodeDom.Compiler.GeneratedCode("MyTemplate", "8.0.0.0")]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal class MyComputer : Computer
	{
	}
}
