// Stand-in for the Aliyun OSS SDK (object storage on a server, not served here): objects are kept
// as files in a folder beside the program, OssObjects\<endpoint host>\<bucket>\<key>.
using System;
using System.IO;
using System.Net;
using Aliyun.OSS.Common;

namespace Aliyun.OSS.Common
{
    public class ClientConfiguration
    {
        public ClientConfiguration()
        {
            ConnectionTimeout = -1;
        }

        /// <summary>Milliseconds; a folder has nothing to wait for.</summary>
        public int ConnectionTimeout { get; set; }
    }
}

namespace Aliyun.OSS
{
    public class PutObjectResult
    {
        public HttpStatusCode HttpStatusCode { get; internal set; }
        public string ETag { get; internal set; }
    }

    public class OssClient
    {
        private readonly string _root;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
            : this(new Uri(endpoint), accessKeyId, accessKeySecret, new ClientConfiguration())
        {
        }

        public OssClient(Uri endpoint, string accessKeyId, string accessKeySecret, ClientConfiguration configuration)
        {
            // The access key pair and the configuration are ignored here, unlike the real SDK
            // client, which signs each request with those keys; only the endpoint's host is used,
            // to pick the folder.
            _root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OssObjects", endpoint.Host);
        }

        private string GetPath(string bucketName, string key)
        {
            if (string.IsNullOrWhiteSpace(bucketName) || string.IsNullOrWhiteSpace(key) || key.Contains(".."))
            {
                throw new ArgumentException("Invalid bucket or key.");
            }
            return Path.Combine(_root, bucketName, key.Replace('/', Path.DirectorySeparatorChar));
        }

        public PutObjectResult PutObject(string bucketName, string key, Stream content)
        {
            var path = GetPath(bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var file = File.Create(path))
            {
                content.CopyTo(file);
            }
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return new PutObjectResult
                {
                    HttpStatusCode = HttpStatusCode.OK,
                    ETag = BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(path))).Replace("-", ""),
                };
            }
        }

        public bool DoesObjectExist(string bucketName, string key)
        {
            return File.Exists(GetPath(bucketName, key));
        }
    }
}
