// Missing from the first commit: written from its implementer (008 ProductInformationService) and the About box.
using System;

namespace JalvaDor.Contracts.Shell.ProductInformation
{
    public interface IProductInformationService
    {
        string Name { get; }
        Version Version { get; }
        string InformationalVersion { get; }
        string Company { get; }
        string Copyright { get; }
        string HomeUrl { get; }
        string SupportUrl { get; }
    }
}
