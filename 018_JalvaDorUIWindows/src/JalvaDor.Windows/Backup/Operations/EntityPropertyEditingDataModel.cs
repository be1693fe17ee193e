using System.ComponentModel;
using JalvaDor.Contracts.Tables.Provider;

namespace JalvaDor.UI.Windows.Tables.Operations {
   /// <summary>
   /// Defines a <see cref="INotifyPropertyChanged"/> data view model around <see cref="ITableEntityProperty"/>,
   /// in order to be able to be databinded.
   /// </summary>
   public class EntityPropertyEditingDataModel : INotifyPropertyChanged {
      /// <summary>
      /// Holds the property name
      /// </summary>
      private string _Name;

      /// <summary>
      /// Holds the property type
      /// </summary>
      private TableEntityPropertyType _Type;

      /// <summary>
      /// Holds the property value
      /// </summary>
      private object _Value;

      /// <summary>
      /// Holds whether this property is a "special" property: a property that defines the uniqueness and identity of the entity that
      /// it is part of.
      /// </summary>
      private bool _IsIDProperty;

      /// <summary>
      /// Holds the original property data model instance.
      /// </summary>
      internal ITableEntityProperty tableProperty;

      /// <summary>
      /// Creates a new <see cref="EntityPropertyEditingDataModel"/> instance.
      /// </summary>
      public EntityPropertyEditingDataModel() {
         
      }

      /// <summary>
      /// Holds the property name
      /// </summary>
      public string Name {
         get {
            return this._Name;
         }

         set {
            // CompareOrdinal treats two nulls as equal, so setting null over null raises no event.
            if ( string.CompareOrdinal( this._Name, value ) == 0 )
               return;

            this._Name = value;

            this.PropertyChangedHandler( nameof( this.Name ) );
         }
      }

      /// <summary>
      /// Holds the property type
      /// </summary>
      public TableEntityPropertyType Type {
         get {
            return this._Type;
         }

         set {
            if ( this._Type == value )
               return;

            this._Type = value;

            this.PropertyChangedHandler( nameof( this.Type ) );
         }
      }

      /// <summary>
      /// Holds the property value
      /// </summary>
      public object Value {
         get {
            return this._Value;
         }

         set {
            // == on object compares references, so a value equal to the current one but in a new
            // box still counts as a change and raises both events.
            if ( this._Value == value )
               return;

            this._Value = value;

            this.PropertyChangedHandler( nameof( this.Value ) );
            // ValueString is computed from Value, so bindings to it must be told to refresh here
            // too.
            this.PropertyChangedHandler( nameof( this.ValueString ) );
         }
      }

      /// <summary>
      /// Holds the property value as a string
      /// </summary>
      public string ValueString {
         get {
            // Null when Value is null.
            return this._Value?.ToString();
         }

         set {
            object outputValue;

            // Parsing follows the current Type, so Type should be set before ValueString. Text
            // that fails to parse leaves Value unchanged and raises no event.
            if ( !TableValueParser.TryParseValue( this.Type, value, out outputValue ) )
               return;

            this.Value = outputValue;
         }
      }

      /// <summary>
      /// Holds whether this property is a "special" property: a property that defines the uniqueness and identity of the entity that
      /// it is part of.
      /// </summary>
      public bool IsIDProperty {
         get {
            return this._IsIDProperty;
         }

         set {
            if ( this._IsIDProperty == value )
               return;

            this._IsIDProperty = value;

            this.PropertyChangedHandler( nameof( IsIDProperty ) );
         }
      }

      /// <summary>
      /// Occurs when a property value changes.
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged;

      private void PropertyChangedHandler( string propertyName ) {
         // The ?. call does nothing when there are no subscribers.
         this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
      }
   }
}
