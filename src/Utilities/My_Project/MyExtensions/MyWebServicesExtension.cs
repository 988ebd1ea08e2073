/*
 * Declares the web-service group that MyGroupCollection links to SoapHttpClientProtocol types,
 * with Create__Instance__ and Dispose__Instance__ as its create and release methods. It has no
 * service members of its own; the object overrides are kept out of IntelliSense and debugger
 * stepping.
 */
namespace Utilities.My
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;
	using Microsoft.VisualBasic;
	using Microsoft.VisualBasic.MyServices.Internal;

	partial class MyProject
	{
		/// <summary>
		/// This class allows you to create an instance of the following WebServices.
		/// </summary>
		[MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
		[System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        internal sealed class MyWebServices
        {
			#region " Helper functions "

			[System.Diagnostics.DebuggerHidden()]
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool Equals(object o)
			{
				// RuntimeHelpers.GetObjectValue copies a boxed mutable value type before the base
				// reference comparison.
				return base.Equals(RuntimeHelpers.GetObjectValue(o));
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			[DebuggerHidden()]
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			[DebuggerHidden()]
			[EditorBrowsable(EditorBrowsableState.Never)]
			internal Type GetType()
			{
				return typeof(MyWebServices);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			[DebuggerHidden()]
			public override string ToString()
			{
				return base.ToString();
			}

			[DebuggerHidden()]
			private static T Create__Instance__<T>(T instance) where T: new()
			{
				// Lazy creation: a null field yields a fresh T, and an existing instance is
				// returned unchanged.
				if (instance == null)
				{
					return new T();
				}
				else
				{
					return instance;
				}
			}

			[DebuggerHidden()]
			private void Dispose__Instance__<T>(ref T instance)
			{
				// Resetting to default makes the next Create__Instance__ call build a new
				// instance.
				instance = default(T);
			}
			#endregion

		}
    }
}
