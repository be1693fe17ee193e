namespace JalvaDor.Amazon.Contracts.Connection
{
    public class AmazonConnectionData
    {
        private string _AccessKey;
        private string _SecretAccessKey;
        private bool _UseSsl;

        public AmazonConnectionData()
        { }

        public string AccessKey { get { return _AccessKey; } set { _AccessKey = value; } }

        public string SecretAccessKey { get { return _SecretAccessKey; } set { _SecretAccessKey = value; } }

        public bool UseSsl { get { return _UseSsl; } set { _UseSsl = value; } }
    }
}
