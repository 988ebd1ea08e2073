namespace Utilities.My
{
	partial class MyApplication
	{
	}
}
