// Added: the other half of CloudUIProviderFactoryBase (…/Ftp/UI/CloudUIProviderFactoryBase.cs), lost from the first
// commit: the members each storage's factory overrides (FtpCloudUIProviderFactory overrides these two).
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Projects;

abstract partial class CloudUIProviderFactoryBase
{
    protected abstract bool IsProjectSupported(ISolutionItem solutionItem);

    protected abstract ICloudUIProvider CreateFileSystemProvider(ISolutionItem solutionItem);
}
