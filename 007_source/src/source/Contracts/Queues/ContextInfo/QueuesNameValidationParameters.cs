namespace JalvaDor.Contracts.Queues.ContextInfo
{
	/// <summary>
	/// Parameter settings for solutions on UI and API
	/// </summary>
	public class QueuesNameValidationParameters
	{
		/// <summary>
		/// Input to be validated against rules
		/// </summary>
		public string ValueToValidate
		{
			get;
			set;
		}

		/// <summary>
		/// Specifie whether to skip the min name length validation
		/// </summary>
		public bool SkipMinLengthValidation
		{
			get;
			set;
		}
	}
}
