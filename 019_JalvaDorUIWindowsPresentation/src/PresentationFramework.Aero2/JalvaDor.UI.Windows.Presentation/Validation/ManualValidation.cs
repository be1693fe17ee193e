using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JalvaDor.UI.Windows.Presentation.Validation
{
    /// <summary>
    /// Provides a means to programmatically initiate the visual invalidation of a bound target.
    /// </summary>
    public static class ManualValidation
    {
        #region Static Members

        private static readonly DependencyProperty manualValidationErrorSourceItem = DependencyProperty.RegisterAttached(
            "ManualValidationErrorSourceItem", typeof (object),
            typeof (ManualValidation), new PropertyMetadata(null));
        
        #endregion

        /// <summary>
        /// Marks the binding target element as invalid.
        /// </summary>
        /// <remarks>
        /// This maintains functionality and compatibility with existing validation systems and controls.
        ///This invalidation operates independently of the value conversion or binding update process.  
        /// </remarks>
        /// <param name="element">The element to mark as invalid, which should have a valid Binding set for relaying information.</param>
        /// <param name="errorContent">The object that the binding target should report as containing the erroneous information, passed
        /// via binding to the target property specified by the <see cref="System.Windows.Controls.Validation" /> class attached properties.</param>
        public static void MarkInvalid(FrameworkElement element, object errorContent)
        {
            // Specify source update for OneWayToSource binding
            var binding = new Binding("(Validation.ManualValidationErrorSourceItem)")
            {
                Source = element,
                Mode = BindingMode.OneWayToSource
            };

            // Set binding to store the manual error
            BindingOperations.SetBinding(element, manualValidationErrorSourceItem, binding);

            // Manually trigger validation
            var bindingExpression = element.GetBindingExpression(manualValidationErrorSourceItem);
            var error = new ValidationError(new StubValidationRule(), binding, errorContent, null);
            System.Windows.Controls.Validation.MarkInvalid(bindingExpression, error);
        }

        /// <summary>
        /// Clears manual error validation information by clearing the binding.
        /// </summary>
        /// <remarks>
        /// This has no effect on the binding target value or validation information.
        /// </remarks>
        /// <param name="element">The element whose validation binding will be cleared.</param>
        public static void ClearValidation(FrameworkElement element)
        {
            BindingOperations.ClearBinding(element, manualValidationErrorSourceItem);
        }

        /// <summary>
        /// Placeholder rule attached to manually raised validation errors.
        /// </summary>
        private sealed class StubValidationRule : ValidationRule
        {
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                return ValidationResult.ValidResult;
            }
        }
    }
}
