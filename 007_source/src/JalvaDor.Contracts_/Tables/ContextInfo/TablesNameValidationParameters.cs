namespace JalvaDor.Contracts.Tables.ContextInfo
{
    /// <summary>
    /// Parameters for namespace or entity name validation.
    /// </summary>
    public class TablesNameValidationParameters
    {
        /// <summary>
        /// Gets or sets the value received from the user. This value is subject to validation.
        /// </summary>
        public string ValueToValidate { get; set; }

        /// <summary>
        /// Gets or sets a value which is equals to <c>true</c> if min length check (1 character minimal) should be skipped during validation.
        /// </summary>
        public bool SkipMinLengthValidation { get; set; }
    }
}
