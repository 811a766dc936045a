using System;

namespace bririlin.unity.io
{
	/// <summary>起動が許可されない(ライセンスなど)ときの例外. DisplayMessage は利用者に見せる文</summary>
	public class NotPermitException : System.Exception
	{
		public NotPermitException(string displayMessage) : base(displayMessage)
		{
			this.DisplayMessage = displayMessage;
		}

		public string DisplayMessage { get; private set; }
	}
}
