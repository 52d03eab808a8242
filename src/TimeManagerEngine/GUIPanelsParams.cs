using System;

namespace TimeManagerEngine
{
	/// <summary>
	/// Texts and callbacks that ConfirmPanel and MessagePanel read when they open.
	/// </summary>
	public static class GUIPanelsParams
	{
		public static string confirmTitle;
		public static string confirmBody;
		public static Action OnConfirmYes;
		public static Action OnConfirmNo;

		public static string messageTitle;
		public static string messageBody;
		public static Action OnMessageOk;
	}
}
