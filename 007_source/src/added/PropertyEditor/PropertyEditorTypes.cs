// Missing from the first commit: written from its callers.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Shell.Commands;

namespace JalvaDor.Contracts.PropertyEditor
{
    public class PropertiesEditorLoadingFinishedParameters
    {
        public PropertyItem[] Properties { get; set; }
        public string Title { get; set; }
        public string TypeTitle { get; set; }
    }

    /// <summary>The property editor tool window: loads property sessions and makes value converters/editors.</summary>
    public interface IPropertyEditorService
    {
        void Initialize();
        void BringUIToFront(CommandExecutionOrigin executionOrigin = CommandExecutionOrigin.Undefined);
        string CurrentSessionID { get; }
        /// <summary>The annotations of the properties shown now (what their provider put in PropertyEditorLoadingResult.Annotations).</summary>
        Annotations Annotations { get; }
        void Load(string sessionID, Func<CancellationToken, Task<PropertyEditorLoadingResult>> load);
        void Clear();
        void Clear(string sessionID);
        IPropertyValueConverter CreateFileSizePropertyValueConverter(bool allowMultipleValue = false);
        IPropertyValueConverter CreateDateTimePropertyValueConverter();
        IPropertyValueConverter CreateMultipleEntriesPropertyValueConverter();
        IPropertyValueConverter CreateEnumPropertyValueConverter<T>(Func<T, string> getText);
        IPropertyValueEditor CreateEnumDropDownPropertyEditor<T>(Func<IEnumerable<T>> getValues);
    }
}
