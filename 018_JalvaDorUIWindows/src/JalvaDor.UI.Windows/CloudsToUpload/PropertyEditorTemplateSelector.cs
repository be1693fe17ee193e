/*
 * Picks the WPF data template for a property row from its editability and the mode of its value
 * editor. The four templates are assigned from outside through the properties. SelectTemplate only
 * chooses among them and returns null when the matching one was never set.
 */
namespace Dialogs {
    using JalvaDor.Contracts.PropertyEditor;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// PropertyEditorTemplateSelector
    /// </summary>
    internal sealed class PropertyEditorTemplateSelector : DataTemplateSelector {
        
        /// <summary>
        /// Used for editable properties that have no value editor.
        /// </summary>
        private DataTemplate _fallbackTemplate;
        
        /// <summary>
        /// Used for every non-editable property, before the value editor is looked at.
        /// </summary>
        private DataTemplate _readOnlyTemplate;
        
        /// <summary>
        /// Used for value editors in DropDown mode.
        /// </summary>
        private DataTemplate _textTemplate;
        
        /// <summary>
        /// Used for value editors in Modal mode.
        /// </summary>
        private DataTemplate _dialogTemplate;
        
        /// <summary>
        /// FallbackTemplate
        /// </summary>
        public DataTemplate FallbackTemplate {
            get {
                return this._fallbackTemplate;
            }
            set {
                this._fallbackTemplate = value;
            }
        }
        
        /// <summary>
        /// ReadOnlyTemplate
        /// </summary>
        public DataTemplate ReadOnlyTemplate {
            get {
                return this._readOnlyTemplate;
            }
            set {
                this._readOnlyTemplate = value;
            }
        }
        
        /// <summary>
        /// TextTemplate
        /// </summary>
        public DataTemplate TextTemplate {
            get {
                return this._textTemplate;
            }
            set {
                this._textTemplate = value;
            }
        }
        
        /// <summary>
        /// DialogTemplate
        /// </summary>
        public DataTemplate DialogTemplate {
            get {
                return this._dialogTemplate;
            }
            set {
                this._dialogTemplate = value;
            }
        }
        
        /// <summary>
        /// Select Template
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate"/> or null. The default value is null.
        /// </returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // A null item gets no template.
            if ((item == null)) {
                return null;
            }
            // Direct cast: an item that is not a PropertyItem2 throws InvalidCastException instead
            // of falling back.
            var propertyItem = ((PropertyItem2)(item));
            // Editability is checked first, so a read-only property with a Modal editor still gets
            // ReadOnlyTemplate.
            if ((propertyItem.Property.IsEditable == false)) {
                return this.ReadOnlyTemplate;
            }
            var valueEditor = propertyItem.Property.ValueEditor;
            if ((valueEditor == null)) {
                return this.FallbackTemplate;
            }
            // Any mode other than DropDown and Modal throws, so each new editor mode needs its own
            // case here.
            switch (valueEditor.Mode) {
                case PropertyValueEditorMode.DropDown:
                    return this.TextTemplate;
                case PropertyValueEditorMode.Modal:
                    return this.DialogTemplate;
                default:
                    throw new System.Exception();
            }
        }
    }
}
