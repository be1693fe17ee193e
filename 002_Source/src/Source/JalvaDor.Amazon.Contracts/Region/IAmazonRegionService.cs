namespace JalvaDor.Amazon.Contracts.Region
{
    /// <summary>
    /// Represents a service for retrieving regions.
    /// </summary>
    public interface IAmazonRegionService
    {
        /// <summary>
        /// Retrieves regions.
        /// </summary>
        AmazonRegionInfo[] Regions
        {
            get;
        }

        /// <summary>
        /// Retrieves a region info from locality.
        /// </summary>
        /// <param name="locality">Locality.</param>
        AmazonRegionInfo GetRegionInfoFromLocality(string locality);
    }
}
