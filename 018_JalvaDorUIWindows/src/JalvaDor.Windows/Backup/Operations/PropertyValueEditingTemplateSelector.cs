using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts.Tables.Provider;
using JalvaDor.UI.Windows.Presentation.Utilities;

namespace JalvaDor.UI.Windows.Tables.Operations {
   /// <summary>
   /// Provides a <see cref="DataTemplateSelector"/> for the property value editing control.
   /// </summary>
   public class PropertyValueEditingTemplateSelector : DataTemplateSelector {
      /// <summary>
      /// Holds the template that displays a TEXT editing UI.
      /// </summary>
      private DataTemplate _StringTemplate;

      /// <summary>
      /// Holds the template that displays a CHECKBOX editing UI.
      /// </summary>
      private DataTemplate _BooleanTemplate;

      /// <summary>
      /// Creates a new <see cref="PropertyValueEditingTemplateSelector"/> instance.
      /// </summary>
      public PropertyValueEditingTemplateSelector() {
      }

      /// <summary>
      /// Gets or sets the template that displays a TEXT editing UI.
      /// </summary>
      public DataTemplate StringTemplate {
         get {
            return this._StringTemplate;
         }

         set {
            this._StringTemplate = value;
         }
      }

      /// <summary>
      /// Gets or sets the template that displays a CHECKBOX editing UI.
      /// </summary>
      public DataTemplate BooleanTemplate {
         get {
            return this._BooleanTemplate;
         }

         set {
            this._BooleanTemplate = value;
         }
      }

      /// <inheritdoc/>
      public override DataTemplate SelectTemplate( object item, DependencyObject container ) {
         DataGridCell cell = VisualTreeUtilities.GetVisualParent<DataGridCell>( container, false );

         EntityPropertyEditingDataModel viewModel = ( EntityPropertyEditingDataModel )cell.DataContext;

         if ( viewModel.Type == TableEntityPropertyType.Boolean )
            return this.BooleanTemplate;

         return this.StringTemplate;
      }
   }
}
