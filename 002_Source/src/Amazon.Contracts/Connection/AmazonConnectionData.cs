/*
 * Carries the access keys, SSL choice and optional service address used to reach an S3 service,
 * each a plain settable property with no checks.
 */
namespace JalvaDor.Amazon.Contracts.Connection
{
    public class AmazonConnectionData
    {
        private string _AccessKey;
        private string _SecretAccessKey;
        private bool _UseSsl;
        private string _ServiceUrl;

        public AmazonConnectionData()
        { }

        public string AccessKey { get { return _AccessKey; } set { _AccessKey = value; } }

        public string SecretAccessKey { get { return _SecretAccessKey; } set { _SecretAccessKey = value; } }

        /// <summary>
        /// Stays false unless set, since the constructor assigns nothing.
        /// </summary>
        public bool UseSsl { get { return _UseSsl; } set { _UseSsl = value; } }

        /// <summary>Another S3 service to reach (path-style), in place of the default s3.{region}.wasabisys.com.</summary>
        public string ServiceUrl { get { return _ServiceUrl; } set { _ServiceUrl = value; } }
    }
}
