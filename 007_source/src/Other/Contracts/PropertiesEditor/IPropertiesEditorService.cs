/*
 * Properties editor contract: a load is bracketed by LoadingPropertiesStarted and
 * LoadingPropertiesFinished, which share a session id. The editor shows Properties under a Title
 * and TypeTitle, tracks the selected property with a change event, and can edit that property or
 * bring its UI to the front.
 */
using System;
using JalvaDor.Contracts.Shell.Commands;

namespace JalvaDor.Contracts.PropertyEditor
{
    public interface IPropertiesEditorService
    {
        void Initialize();
        void LoadingPropertiesStarted(string sessionId);
        void LoadingPropertiesFinished(string sessionId, PropertiesEditorLoadingFinishedParameters parameters);

        PropertyItem[] Properties { get; set; }
        /// <summary>
        /// When no origin is given, executionOrigin is CommandExecutionOrigin.Undefined.
        /// </summary>
        void BringUIToFront(CommandExecutionOrigin executionOrigin = CommandExecutionOrigin.Undefined);

        string Title { get; set; }
        string TypeTitle { get; set; }
        string SelectedPropertyId { get; set; }
        event EventHandler SelectedPropertyChanged;

        void EditSelectedProperty();
    }
}
