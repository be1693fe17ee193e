/*
 * Imports cloud connections from file drag-and-drop data by handing the first workable dropped
 * file to a composed file-import provider. FindProvider checks for the FileDrop format and
 * resolves every ICloudConnectionImportFromFileProvider. It then tests the files in order against
 * those providers, using a FileImportState that carries one file's path and tag.
 * IsDataObjectSupported only asks whether a match exists. ImportFromDataObject runs the import and
 * copies the resulting cloud type and item back into the caller's parameters.
 */
using JalvaDor.Contracts.Cloud.Provider;
using JalvaDor.Contracts.ComponentModel.Composition;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

[Export(typeof(ICloudConnectionImportProvider))]
internal sealed partial class DataObjectImportProvider : ICloudConnectionImportProvider
{
    [Import]
    private IComponentCompositionService compositionService;

    public bool IsDataObjectSupported(object dataObject, out string fileTag)
    {
        string filePath;
        // The matched file path is discarded here; only the support answer and the tag are
        // returned.
        return FindProvider(dataObject, out fileTag, out filePath) != null;
    }

    public bool ImportFromDataObject(CloudConnectionImportParameters parameters)
    {
        // Null parameters throw. A null or non-IDataObject DataObject instead returns false
        // through FindProvider.
        if (parameters == null)
            throw new ArgumentNullException(StringResolver.GetString(-1741633168));

        string fileTag, filePath;
        var provider = FindProvider(parameters.DataObject, out fileTag, out filePath);
        if (provider == null)
            return false;

        var fileParameters = new CloudConnectionImportFromFileParameters
        {
            FilePath = filePath,
            Parent = parameters.Parent
        };
        // If the provider fails, CloudTypeID and Item on the caller's parameters are left
        // unchanged.
        if (!provider.ImportFromFile(fileParameters))
            return false;

        parameters.CloudTypeID = fileParameters.CloudTypeID;
        parameters.Item = fileParameters.Item;
        return true;
    }

    private ICloudConnectionImportFromFileProvider FindProvider(object dataObject, out string fileTag, out string filePath)
    {
        // Both outputs are cleared first, so every early null return leaves them null.
        fileTag = filePath = null;

        var data = dataObject as IDataObject;
        if (data == null)
            return null;
        if (!data.GetDataPresent(DataFormats.FileDrop))
            return null;

        var files = data.GetData(DataFormats.FileDrop) as string[];
        if (files == null || files.Length == 0)
            return null;

        // Providers are resolved once per call, before the loop. Each file is then tested against
        // them in the order they were resolved.
        var providers = compositionService.ResolveAll<ICloudConnectionImportFromFileProvider>();
        for (int i = 0; i < files.Length; i++)
        {
            // A fresh state for each file keeps a tag from an earlier file from carrying over.
            var state = new FileImportState();
            state.filePath = files[i];
            state.fileTag = null;

            // The first file with any supporting provider wins. For a drop of [a, b] where only b
            // is supported, b's provider and path are returned and later files are never examined.
            var provider = providers.FirstOrDefault(new Func<ICloudConnectionImportFromFileProvider, bool>(state.IsSupportedBy));
            if (provider != null)
            {
                fileTag = state.fileTag;
                filePath = state.filePath;
                return provider;
            }
        }
        return null;
    }

    private sealed partial class FileImportState
    {
        public string filePath;
        public string fileTag;
    }
}
