/*
 * Adapts Google Cloud Storage buckets to the shared file system contracts through four independent
 * types. A retry policy wrapper stops retries for HTTP responses whose status code marks a request
 * that cannot succeed on repeat, and otherwise defers to an inner policy. A CORS service turns a
 * bucket's CORS XML into flat entries and writes grouped entries back as XML. A provisioner
 * creates a bucket when the target node sits directly under the root, or a directory otherwise,
 * and applies location, storage class and ACL annotations; a node class carries a bucket's ETag,
 * storage class and location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Text;
using System.ComponentModel.Composition;

using JalvaDor.Framework.IO.RetryPolicies;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Google.Contracts.Cors;
using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.AccessControl;
using JalvaDor.Google.Client.Storage.Data;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Google.Contracts.FileSystem.StorageClass;
using JalvaDor.Google.Contracts.Region;

internal sealed class StatusCodeRetryPolicy : IRetryPolicy
{
    /// <summary>
    /// Inner policy that decides every case not rejected by status code, including exceptions that
    /// are not WebExceptions.
    /// </summary>
    readonly IRetryPolicy m_RetryPolicy;

    public StatusCodeRetryPolicy(IRetryPolicy retryPolicy)
    {
        if (retryPolicy == null)
            throw new ArgumentNullException(nameof(retryPolicy));

        m_RetryPolicy = retryPolicy;
    }

    public Func<Exception, bool> GetIsRetriableException { get; set; }

    public bool ShouldRetry(int retryCount, Exception exception, out TimeSpan delay)
    {
        // An out parameter must be assigned before the early false return, so the delay starts at
        // zero.
        delay = TimeSpan.Zero;

        // Decode HTTP status code from service response and
        // see which condition the operation should be retried on.
        // If the operation can't be retried then just return false.

        var response = (exception as WebException)?.Response as HttpWebResponse;
        if (response != null)
        {
            int sc = (int)response.StatusCode;
            // Since && binds tighter than ||, this reads as (300–499 except 408 and 429) or 501 or
            // 505. For example, 404 gives false, while 429 and 503 fall through to the inner
            // policy.
            if (sc >= 300 && sc < 500 && sc != 408 && sc != 429 || sc == 501 || sc == 505)
                return false;
        }

        return m_RetryPolicy.ShouldRetry(retryCount, exception, out delay);
    }
}

[Export(typeof(IGoogleCorsService))]
internal sealed class GoogleCorsService : IGoogleCorsService
{
    [Import]
    private JalvaDor.Contracts.Files.Cors.ICorsGroupingService m_CorsGroupingService = default;

    public async Task<CorsConfiguration> GetCorsAsync(IGoogleFileSystemProvider provider, string node, CancellationToken cancellationToken = default)
    {
        var bucket = provider.GetBucketReference(node);

        string corsData = await bucket.GetCorsAsync(cancellationToken).ConfigureAwait(false);

        // Each Cors rule expands into one entry per origin. A rule with origins a and b and
        // methods GET and PUT yields two entries, each with Get | Put; a rule without origins
        // yields none.
        var entries = from rule in XDocument.Parse(corsData).Descendants("Cors")
                      from entry in ParseEntry(rule)
                      select entry;

        return new CorsConfiguration
        {
            Entries = entries.ToList()
        };
    }

    private CorsMethods ParseHttpMethods(IEnumerable<XElement> httpMethods)
    {
        var methods = CorsMethods.None;
        foreach (var httpMethod in httpMethods)
        {
            // Matching is case-insensitive after upper-casing. Names outside the five cases are
            // skipped silently, so an empty or unknown list gives CorsMethods.None.
            switch (httpMethod.Value.ToUpper())
            {
                case "GET":
                    methods |= CorsMethods.Get;
                    break;
                case "HEAD":
                    methods |= CorsMethods.Head;
                    break;
                case "PUT":
                    methods |= CorsMethods.Put;
                    break;
                case "POST":
                    methods |= CorsMethods.Post;
                    break;
                case "DELETE":
                    methods |= CorsMethods.Delete;
                    break;
                default:
                    break;
            }
        }

        return methods;
    }

    private XElement CorsMethodsToXml(CorsMethods methods)
    {
        // Every set flag becomes its own Method child, in a fixed GET, HEAD, PUT, POST, DELETE
        // order. ParseEntry searches Method descendants at any depth, so this wrapper element does
        // not hinder reading the XML back.
        var xml = new XElement("AllowedMethod");

        if ((methods & CorsMethods.Get) == CorsMethods.Get)
            xml.Add(new XElement("Method", "GET"));

        if ((methods & CorsMethods.Head) == CorsMethods.Head)
            xml.Add(new XElement("Method", "HEAD"));

        if ((methods & CorsMethods.Put) == CorsMethods.Put)
            xml.Add(new XElement("Method", "PUT"));

        if ((methods & CorsMethods.Post) == CorsMethods.Post)
            xml.Add(new XElement("Method", "POST"));

        if ((methods & CorsMethods.Delete) == CorsMethods.Delete)
            xml.Add(new XElement("Method", "DELETE"));

        return xml;
    }

    public async Task SetCorsAsync(IGoogleFileSystemProvider provider, string node, CorsConfiguration corsConfiguration, CancellationToken cancellationToken = default)
    {
        // The grouping service merges entries into groups that share origins and methods,
        // producing one Cors element per group. Each origin goes into an element named by
        // nameof(XmlElement), which is the same name ParseEntry reads back. When a group has no
        // methods, the null content is dropped by XElement, so no AllowedMethod element is
        // written.
        var data = from cof in m_CorsGroupingService.GetConvolutedEntries(corsConfiguration)
                   select new XElement("Cors",
                              new XElement("Origin", cof.Origins.Select(o => new XElement(nameof(XmlElement), o)).ToArray()),
                              cof.Methods != CorsMethods.None ? CorsMethodsToXml(cof.Methods) : null);

        var xml = new XDocument(
            new XDeclaration("1.0", "UTF-8", "yes"),
            new XElement("CorsConfig", data)
        );

        var settings = new XmlWriterSettings();
        settings.Encoding = Encoding.UTF8;
        settings.ConformanceLevel = ConformanceLevel.Document;
        settings.Indent = true;

        var sb = new StringBuilder();

        // The writer is disposed before sb.ToString() so that all buffered output is flushed into
        // the builder.
        using (var writer = XmlWriter.Create(sb, settings))
            xml.Save(writer);

        var bucket = provider.GetBucketReference(node);

        await bucket.SetCorsAsync(sb.ToString(), cancellationToken).ConfigureAwait(false);
    }

    private IEnumerable<CorsEntry> ParseEntry(XElement corsEntry)
    {
        // Methods are parsed once per rule and shared by every origin entry produced from that
        // rule.
        var methods = ParseHttpMethods(corsEntry.Descendants("Method"));

        return from origin in corsEntry.Descendants(nameof(XmlElement))
                   select new CorsEntry
                   {
                       Value   = origin.Value,
                       Methods = methods
                   };
    }
}

internal sealed class BucketProvisioner
{
    [Import]
    private Lazy<IGoogleFileSystemService> m_Service = default;

    public async Task ProvisionAsync(FileOperationParameters operation, IProgress<FileOperationProgress> progress, CancellationToken cancellationToken)
    {
        var provider = m_Service.Value.GetProvider(operation.SourceLocation.Project);

        // The ID is normalized first so that the parent lookup and the root comparison both work
        // on the same canonical form.
        string nodeId   = provider.NormalizeID(operation.SourceLocation.FileSystemNodeID);
        string parentID = provider.GetParentNodeID(nodeId);

        // If the parent node is the root node then we are going to have to create a bucket
        // instead of a directory.

        if (provider.RootNodeID.Equals(parentID, StringComparison.Ordinal))
        {
            var bucket = provider.GetBucketReference(nodeId);

            try
            {
                // If the caller has supplied a BucketLocation annotation use it, otherwise the bucket
                // will inherit the default location from the project the bucket is being created under.

                BucketLocation? bucketLocation = null;
                // When the key is missing, TryGetValue leaves value null; when the stored value is
                // not a BucketLocation, the cast throws. The later null test on value therefore
                // means only that the annotation was absent.
                if (operation.Annotations.TryGetValue("Annotation.BucketLocation", out object value))
                    bucketLocation = (BucketLocation)value;

                // If the caller has supplied a StorageClass annotation use it, otherwise the bucket
                // will inherit the default storage class from the project the bucket is being created under.

                StorageClass? storageClass = null;
                if (operation.Annotations.TryGetValue("Annotation.StorageClass", out object o))
                    storageClass = (StorageClass)o;

                // If we are not going to supply both storage class and the bucket location then we need to 
                // lookup the bucket that is going to be used as a template for this new one.

                if (!(bucketLocation.HasValue && storageClass.HasValue) && operation.Annotations.TryGetValue("Annotation.TemplateBucket", out object templateBucketId))
                {
                    // The template ID is passed through GetParentBucketID, and its result is what
                    // the bucket reference is taken for.
                    string id = provider.GetParentBucketID((string)templateBucketId);
                    var templateBucket = provider.GetBucketReference(id);

                    // Location has not been supplied as an annotation so grab it from the template bucket.

                    if (value == null)
                    {
                        var location = await templateBucket.GetLocationAsync(cancellationToken)
                                                           .ConfigureAwait(false);

                        bucketLocation = location;
                    }

                    // Storage class has not been supplied as an annotation so grab it from the template bucket.

                    if (o == null)
                    {
                        var sc = await templateBucket.GetStorageClassAsync(cancellationToken)
                                                     .ConfigureAwait(false);
                        storageClass = sc;
                    }
                }

                await bucket.CreateIfNotExistsAsync(bucketLocation, storageClass)
                            .ConfigureAwait(false);

                // ACLs are applied only after creation, because the bucket must exist before they
                // can be set on it.
                if (operation.Annotations.TryGetValue("Annotation.BucketAcl", out object acl))
                    await bucket.SetAclAsync((Acl)acl, cancellationToken).ConfigureAwait(false);

                if (operation.Annotations.TryGetValue("Annotation.DefaultObjectAcl", out object objectAcl))
                    await bucket.SetDefaultAclAsync((Acl)objectAcl, cancellationToken).ConfigureAwait(false);
            }
            catch (StorageException ex)
            {
                // Only quota and bucket-creation failures are rewrapped with extended error
                // details. Every other storage error is rethrown with throw; to keep its original
                // stack.
                if (ex.ContainsDetailedErrorCode("NotEnoughQuota", "BucketCreationAttemptFailed"))
                    throw ex.WrapExtendedErrorInformation();
                else
                    throw;
            }
        }
        else
        {
            // For nodes below bucket level, only a directory reference is created; annotations are
            // ignored on this path.
            await provider.GetDirectoryReference(nodeId).CreateIfNotExistsAsync(cancellationToken).ConfigureAwait(false);
        }

        // Progress is reported once, at 100, and only after success, since any exception skips
        // this line; a null progress sink is allowed.
        progress?.Report(new FileOperationProgress {  CompletionPercentage = 100 });
    }
}

internal sealed class GoogleFileSystemNode : FileSystemNodeBase, IGoogleFileSystemNode
{
    private string m_ETag;
    private IGoogleStorageClassInfo m_StorageClass;
    private IGoogleBucketLocationInfo m_Location;

    public string ETag
    {
        get { return m_ETag; }
        set { m_ETag = value; }
    }

    public IGoogleStorageClassInfo BucketStorageClass => m_StorageClass;

    /// <summary>
    /// The storage class has no property setter and can be changed only through this method, while
    /// the ETag and the location are plain read-write properties.
    /// </summary>
    public void SetBucketStorageClass(IGoogleStorageClassInfo storageClass) => m_StorageClass = storageClass;

    public IGoogleBucketLocationInfo BucketLocation
    {
        get { return m_Location; }
        set { m_Location = value; }
    }
}
