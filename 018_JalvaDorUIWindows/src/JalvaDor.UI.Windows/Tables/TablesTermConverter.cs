/*
 * Turns a template string, passed as the converter parameter, into display text by replacing
 * placeholder tokens with terms from an ITablesContextInfoProvider. Assigning ContextInfoProvider
 * fetches the subject and aggregate entity and namespace terms once and caches them. A later
 * change inside the provider is therefore not seen until the provider is assigned again. Convert
 * replaces the fixed tokens, then chooses from the bound TablesUIMode value what the two namespace
 * tokens stand for.
 */
namespace Dialogs
{
    using JalvaDor.Contracts.Tables.ContextInfo;
    using JalvaDor.Contracts.Tables.UI;
    using System;
    using System.Windows.Data;

    /// <summary>
    /// TablesTermConverter
    /// </summary>
    internal sealed class TablesTermConverter : IValueConverter
    {
        /// <summary>
        /// string.Replace matches these tokens exactly and case-sensitively, braces included.
        /// </summary>
        private const string SubjectTermEntityToken = @"{SubjectEntity}";
        private const string SubjectTermNamespaceToken = @"{SubjectNamespace}";
        private const string AggregateTermEntityToken = @"{AggregateEntity}";
        private const string AggregateTermNamespaceToken = @"{AggregateNamespace}";
        private const string NamespaceTermToken = @"{Namespace}";
        private const string NamespaceTermFormattedToken = @"{Namespace.Formatted}";

        /// <summary>
        /// Only this property's setter refreshes the four cached term fields below.
        /// </summary>
        private ITablesContextInfoProvider _contextInfoProvider = null;
        private TablesUIMode _mode;
        private string _aggregateTermEntity = string.Empty;
        private string _aggregateTermNamespace = string.Empty;
        private string _subjectNamespace = string.Empty;
        private string _subjectEntity = string.Empty;

        /// <summary>
        /// Gets or sets the context info provider.
        /// </summary>
        public ITablesContextInfoProvider ContextInfoProvider
        {
            get
            {
                return this._contextInfoProvider;
            }
            set
            {
                this._contextInfoProvider = value;

                // Clearing the provider also resets every cached term to empty text.
                if (this._contextInfoProvider == null)
                {
                    this._subjectEntity = string.Empty;
                    this._subjectNamespace = string.Empty;
                    this._aggregateTermEntity = string.Empty;
                    this._aggregateTermNamespace = string.Empty;
                }
                else
                {
                    // Example: if the provider's subject entity term is "table", the parameter
                    // "New {SubjectEntity}" later converts to "New table".
                    this._subjectEntity = this._contextInfoProvider.GetEntityTerm(TermCompositionFlags.Subject);
                    this._aggregateTermEntity = this._contextInfoProvider.GetEntityTerm(TermCompositionFlags.Aggregate);
                    this._subjectNamespace = this._contextInfoProvider.GetNamespaceTerm(TermCompositionFlags.Subject);
                    this._aggregateTermNamespace = this._contextInfoProvider.GetNamespaceTerm(TermCompositionFlags.Aggregate);
                }
            }
        }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public TablesUIMode Mode
        {
            get
            {
                return this._mode;
            }
            set
            {
                this._mode = value;
            }
        }

        #region IValueConverter Members

        /// <summary>
        /// Convert from source to target
        /// </summary>
        /// <param name="value">Source value</param>
        /// <param name="targetType">Target type</param>
        /// <param name="parameter">Parameter info</param>
        /// <param name="culture">The culture info</param>
        /// <returns>The converted value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is cast directly, so a non-string parameter throws
            // InvalidCastException; a null parameter yields empty text.
            string entityDisplayFunction = (string)parameter;

            // With no provider the result is empty text, not the template with blank terms.
            if (this.ContextInfoProvider == null || entityDisplayFunction == null)
            {
                return string.Empty;
            }

            // "{Namespace}" is not contained in "{SubjectNamespace}", "{AggregateNamespace}" or
            // "{Namespace.Formatted}", so each replacement touches only its own token.
            entityDisplayFunction = entityDisplayFunction.Replace(SubjectTermEntityToken, this._subjectEntity);
            entityDisplayFunction = entityDisplayFunction.Replace(AggregateTermEntityToken, this._aggregateTermEntity);
            entityDisplayFunction = entityDisplayFunction.Replace(SubjectTermNamespaceToken, this._subjectNamespace);
            entityDisplayFunction = entityDisplayFunction.Replace(AggregateTermNamespaceToken, this._aggregateTermNamespace);

            string namespaceTerm = string.Empty;
            string namespaceTermFormatted = string.Empty;

            // The bound value must be a TablesUIMode or the cast throws. Any mode other than
            // Entities or Namespaces replaces both namespace tokens with empty text.
            switch ((TablesUIMode)value)
            {
                // Entities mode: {Namespace} becomes the subject namespace term and
                // {Namespace.Formatted} the aggregate namespace term.
                case TablesUIMode.Entities:
                    namespaceTerm = this._subjectNamespace;
                    namespaceTermFormatted = this._aggregateTermNamespace;
                    break;

                // Namespaces mode uses the entity terms instead. For example, "All
                // {Namespace.Formatted}" with the aggregate entity term "tables" gives "All
                // tables".
                case TablesUIMode.Namespaces:
                    namespaceTerm = this._subjectEntity;
                    namespaceTermFormatted = this._aggregateTermEntity;
                    break;
            }

            entityDisplayFunction = entityDisplayFunction.Replace(NamespaceTermToken, namespaceTerm);
            entityDisplayFunction = entityDisplayFunction.Replace(NamespaceTermFormattedToken, namespaceTermFormatted);

            return entityDisplayFunction;
        }

        /// <summary>
        /// Convert back from target to source
        /// </summary>
        /// <param name="value">Target value</param>
        /// <param name="targetType">Source type</param>
        /// <param name="parameter">Parameter info</param>
        /// <param name="culture">The culture info</param>
        /// <returns>Not supported</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
