// The HTTP requests of the XML API and the parsers of its answers (missing from the first commit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.AccessControl;
using JalvaDor.Google.Client.Storage.Data;

/// <summary>An entry of a bucket listing.</summary>
abstract class ListingEntry
{
}

/// <summary>An object of a bucket listing.</summary>
sealed class ObjectEntry : ListingEntry
{
    readonly ObjectRecord record;

    public ObjectEntry(string objectName, ObjectRecord record)
    {
        this.ObjectName = objectName;
        this.record = record;
    }

    public string ObjectName { get; private set; }

    public ObjectRecord GetRecord() { return this.record; }
}

/// <summary>A parsed ListBucketResult.</summary>
sealed class BucketListResult
{
    public List<ICloudItem> Items = new List<ICloudItem>();
    public ObjectContinuationToken ContinuationToken;

    public ResultSegment<ICloudItem> ToGenericSegment()
    {
        return new ResultSegment<ICloudItem>(this.Items, this.ContinuationToken);
    }
}

static class XmlNames
{
    public static XElement Child(this XElement element, string name)
    {
        return element.Elements().FirstOrDefault(e => e.Name.LocalName == name);
    }

    public static IEnumerable<XElement> Children(this XElement element, string name)
    {
        return element.Elements().Where(e => e.Name.LocalName == name);
    }

    public static string ChildValue(this XElement element, string name)
    {
        XElement child = element.Child(name);
        return child == null ? null : child.Value;
    }
}

/// <summary>Reads a ListBucketResult: objects (Contents) and virtual directories (CommonPrefixes).</summary>
sealed class XmlBucketListResultParser
{
    public XmlBucketListResultParser(Stream stream, RequestBuilder<ResultSegment<ICloudItem>> request, Func<ListingEntry, ICloudItem> convert)
    {
        this.Result = new BucketListResult();
        XElement root = XElement.Load(stream);
        string lastKey = null;
        foreach (XElement contents in root.Children("Contents"))
        {
            var record = new ObjectRecord();
            ObjectProperties properties = record.GetProperties();
            properties.SetETag(contents.ChildValue("ETag"));
            string size = contents.ChildValue("Size");
            if (size != null)
            {
                properties.SetSize(long.Parse(size, CultureInfo.InvariantCulture));
            }
            string lastModified = contents.ChildValue("LastModified");
            if (lastModified != null)
            {
                properties.SetLastModified(new DateTimeOffset(lastModified.ToUtcDateTime(), TimeSpan.Zero));
            }
            lastKey = contents.ChildValue("Key");
            this.Result.Items.Add(convert(new ObjectEntry(lastKey, record)));
        }
        foreach (XElement prefixes in root.Children("CommonPrefixes"))
        {
            foreach (XElement prefix in prefixes.Children("Prefix"))
            {
                var holder = new StringValueHolder();
                holder.SetValue(prefix.Value);
                lastKey = lastKey == null || string.CompareOrdinal(prefix.Value, lastKey) > 0 ? prefix.Value : lastKey;
                this.Result.Items.Add(convert(holder));
            }
        }
        if (string.Equals(root.ChildValue("IsTruncated"), "true", StringComparison.OrdinalIgnoreCase))
        {
            this.Result.ContinuationToken = new ObjectContinuationToken { NextMarker = root.ChildValue("NextMarker") ?? lastKey };
        }
    }

    public BucketListResult Result { get; private set; }
}

/// <summary>Reads a ListAllMyBucketsResult into bucket names and creation dates.</summary>
static class XmlBucketsListParser
{
    public static IEnumerable<KeyValuePair<string, DateTime>> Parse(Stream stream)
    {
        XElement root = XElement.Load(stream);
        XElement buckets = root.Child("Buckets");
        if (buckets == null)
        {
            yield break;
        }
        foreach (XElement bucket in buckets.Children("Bucket"))
        {
            string created = bucket.ChildValue("CreationDate");
            yield return new KeyValuePair<string, DateTime>(bucket.ChildValue("Name"), created == null ? default(DateTime) : created.ToUtcDateTime());
        }
    }
}

/// <summary>Reads &lt;StorageClass&gt;STANDARD&lt;/StorageClass&gt;.</summary>
sealed class XmlStorageClassResultParser
{
    public XmlStorageClassResultParser(Stream stream)
    {
        this.ResultClass = XElement.Load(stream).Value.Trim();
    }

    public string ResultClass { get; private set; }
}

/// <summary>Reads &lt;LocationConstraint&gt;US&lt;/LocationConstraint&gt;.</summary>
sealed class XmlBucketLocationResultParser
{
    public XmlBucketLocationResultParser(Stream stream)
    {
        this.ResultClass = XElement.Load(stream).Value.Trim();
    }

    public string ResultClass { get; private set; }
}

/// <summary>An object's properties and metadata from the headers of a response.</summary>
static class ObjectResponseParsers
{
    public static ObjectProperties GetProperties(HttpWebResponse response)
    {
        var properties = new ObjectProperties();
        properties.CacheControl = response.Headers[HttpResponseHeader.CacheControl];
        properties.ContentEncoding = response.Headers[HttpResponseHeader.ContentEncoding];
        properties.ContentLanguage = response.Headers[HttpResponseHeader.ContentLanguage];
        properties.ContentType = response.Headers[HttpResponseHeader.ContentType];
        properties.SetETag(response.Headers[HttpResponseHeader.ETag]);
        string lastModified = response.Headers[HttpResponseHeader.LastModified];
        if (!string.IsNullOrEmpty(lastModified))
        {
            properties.SetLastModified(new DateTimeOffset(lastModified.ToUtcDateTime(), TimeSpan.Zero));
        }
        string length = response.Headers[HttpResponseHeader.ContentLength];
        string range = response.Headers[HttpResponseHeader.ContentRange];
        if (!string.IsNullOrEmpty(range) && range.Contains("/") && !range.EndsWith("/*"))
        {
            properties.SetSize(long.Parse(range.Substring(range.LastIndexOf('/') + 1), CultureInfo.InvariantCulture));
        }
        else if (!string.IsNullOrEmpty(length))
        {
            properties.SetSize(long.Parse(length, CultureInfo.InvariantCulture));
        }
        return properties;
    }

    public static IDictionary<string, string> GetMetadata(HttpWebResponse response)
    {
        var metadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (string name in response.Headers.AllKeys)
        {
            if (name.StartsWith(Constants.HeaderConstants.PrefixForStorageMetadata, StringComparison.OrdinalIgnoreCase))
            {
                metadata[name.Substring(Constants.HeaderConstants.PrefixForStorageMetadata.Length)] = response.Headers[name];
            }
        }
        return metadata;
    }

    public static void ApplyRequestProperties(HttpWebRequest request, ObjectRecord record)
    {
        ObjectProperties properties = record.GetProperties();
        if (!string.IsNullOrEmpty(properties.ContentType))
        {
            request.ContentType = properties.ContentType;
        }
        if (!string.IsNullOrEmpty(properties.CacheControl))
        {
            request.Headers[HttpRequestHeader.CacheControl] = properties.CacheControl;
        }
        if (!string.IsNullOrEmpty(properties.ContentEncoding))
        {
            request.Headers[HttpRequestHeader.ContentEncoding] = properties.ContentEncoding;
        }
        if (!string.IsNullOrEmpty(properties.ContentLanguage))
        {
            request.Headers[HttpRequestHeader.ContentLanguage] = properties.ContentLanguage;
        }
        foreach (KeyValuePair<string, string> pair in record.GetMetadata())
        {
            request.Headers[Constants.HeaderConstants.PrefixForStorageMetadata + pair.Key] = pair.Value;
        }
    }
}

/// <summary>Writes and reads an AccessControlList.</summary>
static class AclSerializer
{
    public static void WriteAcl(Stream stream, Acl acl)
    {
        var root = new XElement("AccessControlList");
        if (!string.IsNullOrEmpty(acl.OwnerId))
        {
            root.Add(new XElement("Owner", new XElement("ID", acl.OwnerId)));
        }
        var entries = new XElement("Entries");
        foreach (AclEntry entry in acl.Entries ?? new AclEntry[0])
        {
            var scope = new XElement("Scope", new XAttribute("type", entry.Scope.Type.ToString()));
            string idElement = IdElementOf(entry.Scope.Type);
            if (idElement != null && entry.Scope.Id != null)
            {
                scope.Add(new XElement(idElement, entry.Scope.Id));
            }
            if (entry.Scope.Name != null)
            {
                scope.Add(new XElement("Name", entry.Scope.Name));
            }
            entries.Add(new XElement("Entry", scope, new XElement("Permission", PermissionText(entry.Permission))));
        }
        root.Add(entries);
        using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = false }))
        {
            root.WriteTo(writer);
        }
    }

    public static Acl ReadAcl(Stream stream)
    {
        XElement root = XElement.Load(stream);
        var acl = new Acl();
        XElement owner = root.Child("Owner");
        acl.OwnerId = owner == null ? null : owner.ChildValue("ID");
        var entries = new List<AclEntry>();
        XElement entriesElement = root.Child("Entries");
        if (entriesElement != null)
        {
            foreach (XElement element in entriesElement.Children("Entry"))
            {
                var entry = new AclEntry();
                XElement scope = element.Child("Scope");
                entry.Scope.Type = (AclScopeType)Enum.Parse(typeof(AclScopeType), (string)scope.Attribute("type"), true);
                string idElement = IdElementOf(entry.Scope.Type);
                entry.Scope.Id = idElement == null ? null : scope.ChildValue(idElement);
                entry.Scope.Name = scope.ChildValue("Name");
                switch (element.ChildValue("Permission"))
                {
                    case "READ":
                        entry.Permission = AclPermission.Read;
                        break;
                    case "WRITE":
                        entry.Permission = AclPermission.Write;
                        break;
                    case "FULL_CONTROL":
                        entry.Permission = AclPermission.FullControl;
                        break;
                    default:
                        throw new XmlException(string.Format(CultureInfo.InvariantCulture, "Unknown ACL permission '{0}'.", element.ChildValue("Permission")));
                }
                entries.Add(entry);
            }
        }
        acl.Entries = entries.ToArray();
        return acl;
    }

    static string IdElementOf(AclScopeType type)
    {
        switch (type)
        {
            case AclScopeType.UserById:
            case AclScopeType.GroupById:
                return "ID";
            case AclScopeType.UserByEmail:
            case AclScopeType.GroupByEmail:
                return "EmailAddress";
            case AclScopeType.GroupByDomain:
                return "Domain";
            default:
                return null;
        }
    }

    static string PermissionText(AclPermission permission)
    {
        switch (permission)
        {
            case AclPermission.Read:
                return "READ";
            case AclPermission.Write:
                return "WRITE";
            default:
                return "FULL_CONTROL";
        }
    }
}

/// <summary>Creates the requests of objects and of a bucket's sub-resources.</summary>
static class HttpWebRequestFactory
{
    public static HttpWebRequest Create(Uri uri, string method, int? timeout, AccessCondition condition)
    {
        var request = (HttpWebRequest)WebRequest.Create(uri);
        request.Method = method;
        request.KeepAlive = true;
        request.AllowWriteStreamBuffering = false;
        request.AllowAutoRedirect = false;
        AccessCondition.Apply(request, condition);
        return request;
    }

    public static Uri WithSubresource(Uri uri, string subresource)
    {
        var context = new RequestContext();
        context.Add(subresource, null);
        return context.AddToUri(uri);
    }

    public static HttpWebRequest GetAcl(Uri uri, bool defaultAcl, int? timeout, AccessCondition condition, OperationContext operationContext)
    {
        return Create(WithSubresource(uri, defaultAcl ? "defaultObjectAcl" : "acl"), "GET", timeout, condition);
    }

    public static HttpWebRequest SetAcl(Uri uri, bool defaultAcl, int? timeout, AccessCondition condition, OperationContext operationContext)
    {
        HttpWebRequest request = Create(WithSubresource(uri, defaultAcl ? "defaultObjectAcl" : "acl"), "PUT", timeout, condition);
        request.ContentType = "application/xml";
        return request;
    }

    public static HttpWebRequest GetCors(Uri uri, int? timeout, AccessCondition condition, OperationContext operationContext)
    {
        return Create(WithSubresource(uri, "cors"), "GET", timeout, condition);
    }

    public static HttpWebRequest SetCors(Uri uri, int? timeout, AccessCondition condition, OperationContext operationContext)
    {
        HttpWebRequest request = Create(WithSubresource(uri, "cors"), "PUT", timeout, condition);
        request.ContentType = "application/xml";
        return request;
    }
}

namespace Google.Http
{
    using JalvaDor.Google.Client.Util.UrlBuilder;

    /// <summary>Creates the requests of buckets.</summary>
    static class BucketHttpWebRequestFactory
    {
        public static HttpWebRequest List(Uri uri, ObjectListRequestBuilder builder)
        {
            return HttpWebRequestFactory.Create(builder.AddToUri(uri), "GET", null, null);
        }

        public static HttpWebRequest Delete(Uri uri, AccessCondition condition)
        {
            return HttpWebRequestFactory.Create(uri, "DELETE", null, condition);
        }

        public static HttpWebRequest Add(Uri uri)
        {
            return HttpWebRequestFactory.Create(uri, "PUT", null, null);
        }

        public static HttpWebRequest GetStorageClass(Uri uri, AccessCondition condition)
        {
            return HttpWebRequestFactory.Create(HttpWebRequestFactory.WithSubresource(uri, "storageClass"), "GET", null, condition);
        }

        public static HttpWebRequest GetLocation(Uri uri, AccessCondition condition)
        {
            return HttpWebRequestFactory.Create(HttpWebRequestFactory.WithSubresource(uri, "location"), "GET", null, condition);
        }
    }
}

namespace JalvaDor.Google.Client.Util.UrlBuilder
{
    using JalvaDor.Google.Client.Storage.Data;

    /// <summary>The query of a bucket listing: prefix, delimiter, marker, max-keys.</summary>
    sealed class ObjectListRequestBuilder
    {
        readonly string prefix;
        readonly int? maxResults;
        readonly string delimiter;

        public ObjectListRequestBuilder(string prefix, int? maxResults, string delimiter, ObjectListingDetails details)
        {
            this.prefix = prefix;
            this.maxResults = maxResults;
            this.delimiter = delimiter;
        }

        public string Marker { get; set; }

        public Uri AddToUri(Uri uri)
        {
            var context = new RequestContext();
            if (!string.IsNullOrEmpty(this.prefix))
            {
                context.Add("prefix", this.prefix);
            }
            if (!string.IsNullOrEmpty(this.delimiter))
            {
                context.Add("delimiter", this.delimiter);
            }
            if (!string.IsNullOrEmpty(this.Marker))
            {
                context.Add("marker", this.Marker);
            }
            if (this.maxResults.HasValue)
            {
                context.Add("max-keys", this.maxResults.Value.ToString(CultureInfo.InvariantCulture));
            }
            return context.AddToUri(uri);
        }
    }
}
