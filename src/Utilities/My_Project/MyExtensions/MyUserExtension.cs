/*
 * Exposes the current User through a static getter that delegates to a context-scoped provider, so
 * repeated reads share one lazily created instance.
 */
namespace Utilities.My
{
	using Microsoft.VisualBasic.ApplicationServices;

	partial class MyProject
	{
		/// <summary>
		/// Returns information about the current User.
		/// </summary>
		/// <returns>Current User</returns>
		[global::System.ComponentModel.Design.HelpKeyword("My.User")]
		internal static User User
		{
			[System.Diagnostics.DebuggerHidden()]
			get
			{
				return m_UserObjectProvider.GetInstance;
			}
		}

		/// <summary>
		/// Created once with the class; GetInstance builds a User only while its stored context
		/// value is null.
		/// </summary>
		static private readonly ThreadSafeObjectProvider<global::Microsoft.VisualBasic.ApplicationServices.User> m_UserObjectProvider = new ThreadSafeObjectProvider<global::Microsoft.VisualBasic.ApplicationServices.User>();
	}
}
