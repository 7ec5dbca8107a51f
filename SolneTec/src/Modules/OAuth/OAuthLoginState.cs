/*
 * A fixed set of three login states, each a shared instance with display text, colour and failure
 * flag. The private constructor limits callers to these instances, which are compared by
 * reference.
 */
using System.Drawing;

namespace SolneTec.Modules.OAuth
{
	public class OAuthLoginState
	{
		public static OAuthLoginState NotConnected = new OAuthLoginState { Text = "niet verbonden", Color = Color.Red, Failed = true };
		public static OAuthLoginState Expired = new OAuthLoginState { Text = "verbonden", Color = Color.Green, Failed = true };
		public static OAuthLoginState Connected = new OAuthLoginState { Text = "ingelogd", Color = Color.Green, Failed = false };

		public bool Failed { get; private set; }
		public string Text { get; private set; }
		public Color Color { get; private set; }

		private OAuthLoginState()
		{
			// don't use -> Private
		}
	}
}
