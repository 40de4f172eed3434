using System;

namespace FreedomQuest.Common
{
	/// <summary>
	/// This class does not contain any references to other classes or to
	/// the ModelViewer.
	/// </summary>
	public static class HelperFunctions
	{
		#region Application Management

		/// <summary>
		/// Does nothing; the body is empty.
		/// </summary>
		public static void CheckForMultipleInstances()
		{
		}

		public static void RunConfigurationTool(string[] args)
		{
        }

		#endregion

		#region Window Management

		public static void BringToFront(IntPtr windowHandle)
		{
        }
		#endregion
    }
}
