namespace JalvaDor.UI.Windows.Presentation.Controls
{
	/// <summary>
	/// Defines when a cue banner is hidden.
	/// </summary>
	public enum CueBannerVisibilityBehavior
	{
		HideOnText,
		HideOnFocusOrText
	}

	/// <summary>
	/// Defines the decimal separator used by numeric input.
	/// </summary>
	public enum DecimalSeparatorType
	{
		System_Defined,
		Point,
		Comma
	}

	/// <summary>
	/// Defines on which side of a number the negative sign is placed.
	/// </summary>
	public enum NegativeSignSide
	{
		System_Defined,
		Prefix,
		Suffix
	}

	/// <summary>
	/// Defines the character used as negative sign.
	/// </summary>
	public enum NegativeSignType
	{
		System_Defined,
		Minus
	}

	/// <summary>
	/// Defines the rotation direction of a spinning wheel.
	/// </summary>
	public enum SpinningWheelRotateDirection
	{
		CW,
		CCW
	}
}
