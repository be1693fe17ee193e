using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.AccessControl;
using JalvaDor.Google.Client.Storage.Auth;
using JalvaDor.Google.Client.Storage.Data;
using JalvaDor.Google.Client.Storage.RetryPolicies;
using Xunit;

namespace JalvaDor.Tests
{
    /// <summary>The rules of JalvaDor.Google.Client under the jobs: the GOOG1 signature, the service's XML errors, retries, paging, signed URLs.</summary>
    public sealed class GoogleClientTests : IClassFixture<GcsServer>
    {
        readonly GcsServer server;

        public GoogleClientTests(GcsServer server)
        {
            this.server = server;
        }

        GoogleStorageClient Client(string secret = GcsServer.SecretKey) =>
            new GoogleStorageClient(server.Endpoint, new StorageCredentials(GcsServer.AccessKey, secret)) { RetryPolicy = new ExponentialRetry(TimeSpan.FromMilliseconds(10), 3) };

        CloudBucket NewBucket()
        {
            var bucket = Client().GetBucketReference("b" + Guid.NewGuid().ToString("N").Substring(0, 12));
            bucket.Create();
            return bucket;
        }

        static CloudObject Put(CloudBucket bucket, string key, string text, string contentType = null)
        {
            var obj = bucket.Client.GetObjectFromUri(new Uri(bucket.Uri + "/" + key));
            obj.Properties.ContentType = contentType;
            obj.UploadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(text)));
            return obj;
        }

        // The server computes the string to sign itself: x-goog-* headers (any case, sorted), Content-MD5 and
        // Content-Type, and the sub-resource (?acl) must all be signed as it does; a wrong key is refused.
        [Fact]
        public void SignatureCoversHeadersAndSubresourceAndAWrongKeyIsRefusedWithTheServiceError()
        {
            var bucket = NewBucket();
            var obj = bucket.Client.GetObjectFromUri(new Uri(bucket.Uri + "/dir/a b.txt"));
            obj.Properties.ContentType = "text/plain";
            obj.Metadata["Zeta"] = "1";
            obj.Metadata["alpha"] = "2";
            obj.UploadFromStream(new MemoryStream(Encoding.UTF8.GetBytes("hello")));
            Assert.Equal(AclPermission.FullControl, obj.GetAcl().Entries.Single().Permission);

            var refused = Assert.Throws<StorageException>(() => Client("wrong").GetBucketReference(bucket.Name).GetLocation());
            Assert.Equal(403, refused.RequestInformation.HttpStatusCode);
            Assert.Equal("SignatureDoesNotMatch", refused.RequestInformation.ExtendedErrorInformation.ErrorCode);
            var missing = Assert.Throws<StorageException>(() => bucket.Client.GetBucketReference("nobucket" + Guid.NewGuid().ToString("N")).Delete());
            Assert.Equal("NoSuchBucket", missing.RequestInformation.ExtendedErrorInformation.ErrorCode);
            Assert.False(bucket.Client.GetBucketReference("nobucket" + Guid.NewGuid().ToString("N")).DeleteIfExists());
        }

        // 503, 500 and 429 are retried (and an upload's body sent again in full); 400 is not; NoRetry gives up at once.
        [Fact]
        public void ServerErrorsAreRetriedClientErrorsAreNot()
        {
            var bucket = NewBucket();
            var context = new OperationContext();
            server.FailNext(2, 503);
            var obj = bucket.Client.GetObjectFromUri(new Uri(bucket.Uri + "/r.txt"));
            obj.UploadFromStream(new MemoryStream(Encoding.UTF8.GetBytes("retried body")), null, null, context);
            Assert.Equal(new[] { 503, 503, 200 }, context.RequestResults.Select(r => r.HttpStatusCode));
            var target = new MemoryStream();
            obj.DownloadToStream(target);
            Assert.Equal("retried body", Encoding.UTF8.GetString(target.ToArray()));

            server.FailNext(1, 400);
            var context400 = new OperationContext();
            Assert.Throws<StorageException>(() => bucket.GetStorageClass(null, null, context400));
            Assert.Single(context400.RequestResults);

            server.FailNext(1, 429);
            var context429 = new OperationContext();
            bucket.GetStorageClass(null, null, context429);
            Assert.Equal(new[] { 429, 200 }, context429.RequestResults.Select(r => r.HttpStatusCode));

            server.FailNext(1, 500);
            Assert.Equal(500, Assert.Throws<StorageException>(() => bucket.GetLocation(null, new ObjectRequestOptions { RetryPolicy = new NoRetry() })).RequestInformation.HttpStatusCode);
        }

        // A listing by folder pages through markers; directories come from the common prefixes.
        [Fact]
        public void ListingPagesAndSplitsFolders()
        {
            var bucket = NewBucket();
            foreach (var key in new[] { "a.txt", "b.txt", "c.txt", "d/x.txt", "e/f/y.txt" })
                Put(bucket, key, key);

            var first = bucket.ListObjectsSegmented(null, false, ObjectListingDetails.None, 2, null, null, null);
            Assert.Equal(new[] { "a.txt", "b.txt" }, first.Results.OfType<CloudObject>().Select(o => o.Key));
            Assert.NotNull(first.ContinuationToken);
            var all = bucket.ListObjects().ToList();
            Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, all.OfType<CloudObject>().Select(o => o.Key));
            Assert.Equal(new[] { "d/", "e/" }, all.OfType<CloudDirectory>().Select(d => d.Prefix));
            var e = all.OfType<CloudDirectory>().Last();
            Assert.Equal(new[] { "e/f/" }, e.ListObjects().OfType<CloudDirectory>().Select(d => d.Prefix));
            Assert.Equal(5, bucket.ListObjects(null, true).Count());
        }

        // A signed URL opens a private object without credentials until it expires; a plain anonymous GET is refused
        // until the ACL gives AllUsers READ.
        [Fact]
        public void SignedUrlAndPublicReadOpenAPrivateObject()
        {
            var bucket = NewBucket();
            var obj = Put(bucket, "s/p.txt", "secret");
            var anonymous = new WebClient();
            Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse)Assert.Throws<WebException>(() => anonymous.DownloadString(obj.Uri)).Response).StatusCode);

            var sas = obj.GetSharedAccessSignature(new SharedAccessObjectPolicy { Permissions = SharedAccessObjectPermissions.Read, SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddMinutes(5) });
            Assert.Equal("secret", anonymous.DownloadString(obj.Uri + sas));
            var expired = obj.GetSharedAccessSignature(new SharedAccessObjectPolicy { Permissions = SharedAccessObjectPermissions.Read, SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddMinutes(-1) });
            Assert.Throws<WebException>(() => anonymous.DownloadString(obj.Uri + expired));

            var acl = obj.GetAcl();
            var everyone = new AclEntry { Permission = AclPermission.Read };
            everyone.Scope.Type = AclScopeType.AllUsers;
            acl.Entries = acl.Entries.Concat(new[] { everyone }).ToArray();
            obj.SetAcl(acl);
            Assert.Equal("secret", anonymous.DownloadString(obj.Uri));
        }

        // A resumable upload that stopped half way reports what the session holds and resumes from there.
        [Fact]
        public void ResumableUploadResumesFromTheReportedOffset()
        {
            var bucket = NewBucket();
            var data = Encoding.UTF8.GetBytes("0123456789abcdefghij");
            var obj = bucket.Client.GetObjectFromUri(new Uri(bucket.Uri + "/big.bin"));
            var url = obj.InitiateResumableUpload();
            Assert.Equal(0, obj.GetResumableUploadStatus(url, data.Length));

            var half = (HttpWebRequest)WebRequest.Create(url); // the first half arrives, then the connection is lost
            half.Method = "PUT";
            half.AllowAutoRedirect = false;
            half.Headers[HttpRequestHeader.ContentRange] = "bytes 0-7/" + data.Length;
            using (var body = half.GetRequestStream())
                body.Write(data, 0, 8);
            using (var response = (HttpWebResponse)half.GetResponse())
                Assert.Equal(308, (int)response.StatusCode);

            long start = obj.GetResumableUploadStatus(url, data.Length);
            Assert.Equal(8, start);
            obj.ResumeUploadFromStream(new MemoryStream(data), url, start, data.Length);
            var target = new MemoryStream();
            obj.DownloadRangeToStream(target, 10, 5);
            Assert.Equal("abcde", Encoding.UTF8.GetString(target.ToArray()));
        }
    }
}
