/*
 * Stores a key gesture as two strings, the key and its modifiers, with no parsing or checks.
 */
namespace JalvaDor.Contracts.Shell.KeyGesture
{
	public sealed class KeyGestureInfo
	{
		private string m_key;
		private string m_modifiers;

		public string Key
		{
			get { return m_key; }
			set { m_key = value; }
		}

		public string Modifiers
		{
			get { return m_modifiers; }
			set { m_modifiers = value; }
		}
	}
}
