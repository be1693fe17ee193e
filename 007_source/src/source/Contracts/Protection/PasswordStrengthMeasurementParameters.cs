namespace JalvaDor.Contracts.Protection
{
	public class PasswordStrengthMeasurementParameters
	{
		/// <summary>
		/// Minimum password length required by the function
		/// initiating the measurement.
		/// </summary>
		public int MinPasswordLength
		{
			get;
			set;
		}
	}
}
