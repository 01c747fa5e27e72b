/*
 * Downloads images through a process-wide queue served by background threads and caches each one
 * on disk under a path derived from the address. Callers use the static Download overloads. Local
 * file URIs are answered at once on the calling thread. Other addresses become Info entries in
 * _waitDownload. A worker thread moves each entry into _downloading, fetches it or reuses its
 * cached file, and reports an ImageDownlaodResult through the callback on that worker thread. Both
 * lists are guarded by locking the single instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace JSON.GTA.Caching
{
	public class ImageDownlaodResult
	{
		private string _localFile;
		public System.Exception Error { get; private set; }
		/// <summary>
		/// Reading LocalFile on a failed result rethrows the stored exception, so check Error
		/// first.
		/// </summary>
		public string LocalFile
		{
			get
			{
				if (Error != null)
				{
					throw Error;
				}
				return _localFile;
			}
		}

		public object Tag { get; private set; }

		public ImageDownlaodResult(string localFile, object tag)
		{
			_localFile = localFile;
			Tag = tag;
			Error = null;
		}

		public ImageDownlaodResult(Exception error, object tag)
		{
			Tag = tag;
			Error = error;
		}
	}

	public class ImageDownloader : IDisposable
	{
		private class Info : IComparable<Info>
		{
			private Action<ImageDownlaodResult> _callback;
			private Uri _imageUri;
			private object _tag;
			private string _localFile;

			public Info(Uri imageUri, Action<ImageDownlaodResult> callback, object tag)
			{
				if (imageUri == null)
				{
					throw new ArgumentNullException("imageUri");
				}

				// Absolute file URIs are answered directly by the static Download and never reach
				// the queue.
				if (imageUri.IsAbsoluteUri && imageUri.IsFile)
				{
					throw new ArgumentOutOfRangeException("imageUri");
				}

				_imageUri = imageUri;
				_tag = tag;

				// The cache path is fixed here, and CompareTo and the worker's duplicate check
				// rely on it.
				_localFile = ImageDownloader.GetCacheFile(_imageUri);
				_callback = callback;
			}

			private void DownlaodedCallback(ImageDownlaodResult result)
			{
				if (_callback != null)
				{
					_callback(result);
				}
			}

			public void Download(WebClient webClient)
			{
				try
				{
					// An existing cache file skips the network entirely and is reported as a
					// success.
					if (!System.IO.File.Exists(_localFile))
					{
						string dir = Path.GetDirectoryName(_localFile);
						if (!Directory.Exists(dir))
						{
							Directory.CreateDirectory(dir);
						}

						// The header is set before every request because one WebClient serves all
						// downloads on a worker thread.
						webClient.Headers[HttpRequestHeader.UserAgent] = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.1; WOW64; Trident/7.0)";

						byte[] bytes = webClient.DownloadData(_imageUri);
						if (IsPicture(bytes))
						{
							// If IsPicture matches, a copy with a ".gif" extension is written
							// beside the cache file. The ".tmp" file below is written either way.
							File.WriteAllBytes(Path.ChangeExtension(_localFile, ".gif"), bytes);
						}

						File.WriteAllBytes(_localFile, bytes);
					}

					DownlaodedCallback(new ImageDownlaodResult(_localFile, _tag));
				}
				catch (Exception ex)
				{
					// Any failure, whether network, directory or write, reaches the callback as an
					// error result rather than propagating to the worker loop.
					DownlaodedCallback(new ImageDownlaodResult(ex, _tag));
				}
			}

			private bool IsPicture(byte[] bytes)
			{
				try
				{
					MemoryStream stream = new MemoryStream(bytes);
					BinaryReader r = new BinaryReader(stream);
					byte[] byData = new byte[2];
					byte byData1 = 0;
					byData1 = r.ReadByte();
					byData[0] = byData1;
					string fileclass = byData1.ToString();
					byData1 = r.ReadByte();
					byData[1] = byData1;
					fileclass += byData1.ToString();

					r.Close();
					stream.Close();

					// The decimal values of the first two bytes are concatenated, so bytes 71 and
					// 73 give "7173". Data shorter than two bytes throws inside the try and yields
					// false.
					if (fileclass == "7173")
					{
						return true;
					}

					return false;
				}
				catch
				{
					return false;
				}
			}

			public int CompareTo(Info other)
			{
				if (other == null)
				{
					return -1;
				}

				// Two entries compare equal exactly when they map to the same cache path, which
				// means the same original address.
				return _localFile.CompareTo(other._localFile);
			}
		}

		private readonly List<Info> _waitDownload;
		private readonly List<Info> _downloading;
		private readonly Thread[] _backgroundWorkers;

		private bool _isRunning = true;

		private ImageDownloader(int count)
		{
			if (count <= 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}

			_waitDownload = new List<Info>();
			_downloading = new List<Info>(count);

			_backgroundWorkers = new Thread[count];
			for (int i = 0; i < count; ++i)
			{
				this._backgroundWorkers[i] = new Thread(DoWork);
				this._backgroundWorkers[i].IsBackground = true;
				this._backgroundWorkers[i].Start();
			}
		}

		~ImageDownloader()
		{
			this.Dispose();
		}

		private void DoWork(object o)
		{
			Info info;

			// Each worker owns one client with a 100000 ms timeout and keeps polling until Dispose
			// clears _isRunning.
			using (WebClient webClient = new WebClientWithTimeout(100000))
			{
				while (_isRunning)
				{
					if (TryGetWaitDownloadInfo(out info))
					{
						info.Download(webClient);

						lock (this)
						{
							// Removing the entry frees its cache path, so a queued duplicate can
							// now be taken; that duplicate then finds the file and skips the
							// download.
							_downloading.Remove(info);
						}
					}
					else
					{
						// When the queue is empty, the worker polls again after 300 ms instead of
						// waiting on a signal.
						Thread.Sleep(300);
					}
				}
			}
		}

		private void Add(Uri imageUrl, Action<ImageDownlaodResult> callback, object tag)
		{
			lock (this)
			{
				_waitDownload.Add(new Info(imageUrl, callback, tag));
			}
		}

		private bool TryGetWaitDownloadInfo(out Info info)
		{
			lock (this)
			{
				// The scan picks the first waiting entry whose cache path is not already being
				// downloaded. Concurrent fetches of one address into the same file are therefore
				// avoided.
				bool isMatched = true;
				for (int i = 0; i < _waitDownload.Count; ++i)
				{
					isMatched = true;
					for (int j = 0; j < _downloading.Count; ++j)
					{
						if (_waitDownload[i].CompareTo(_downloading[j]) == 0)
						{
							isMatched = false;
							break;
						}
					}

					if (isMatched)
					{
						info = _waitDownload[i];
						_downloading.Add(info);
						_waitDownload.RemoveAt(i);
						return true;
					}
				}
			}

			info = null;
			return false;
		}

		/// <summary>
		/// The shared queue runs a single worker thread.
		/// </summary>
		static ImageDownloader _instance = new ImageDownloader(1);

		static readonly string _cachePath;
		static ImageDownloader()
		{
			// Cached files go in a "_temp" folder next to the entry assembly.
			_cachePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "_temp");
		}

		public void Dispose()
		{
			_isRunning = false;
		}

		public static string GetCacheFile(Uri imageUri)
		{
			if (imageUri.IsFile)
			{
				return imageUri.LocalPath;
			}

			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] md5Bytes = md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(imageUri.OriginalString));
			StringBuilder sb = new StringBuilder();
			sb.Append(_cachePath);
			// Each hash byte is written as lowercase hex without padding, so 0x0a becomes "a". A
			// backslash comes before every second byte, so the 16 bytes form eight nested path
			// segments ending in ".tmp".
			for (int index = 0; index < md5Bytes.Length; index++)
			{
				if (index % 2 == 0)
				{
					sb.Append(@"\");
				}
				sb.Append(md5Bytes[index].ToString("x"));
			}
			sb.Append(".tmp");
			return sb.ToString();
		}

		public static string GetCacheFile(string imageUri)
		{
			Uri uri;
			if (Uri.TryCreate(imageUri, UriKind.RelativeOrAbsolute, out uri))
			{
				return GetCacheFile(uri);
			}
			else
			{
				// Text that cannot be parsed as a URI is returned unchanged as its own path.
				return imageUri;
			}
		}

		private static string matchEvaluator(Match match)
		{
			if (match.Success)
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < match.Value.Length; ++i)
				{
					sb.Append(@"%5C");
				}
				return sb.ToString();
			}
			return string.Empty;
		}

		public static void Download(Uri imageUri, Action<ImageDownlaodResult> callback = null, object tag = null)
		{
			if (imageUri == null)
			{
				throw new ArgumentNullException("imageUri");
			}

			try
			{
				if (imageUri.IsFile)
				{
					if (File.Exists(imageUri.LocalPath))
					{
						if (callback != null) callback(new ImageDownlaodResult(imageUri.LocalPath, tag));
					}
					else
					{
						// A missing local file is thrown only to be caught below and delivered to
						// the callback as an error.
						throw new FileNotFoundException(string.Format("无法找到文件：{0}", imageUri.LocalPath), imageUri.LocalPath);
					}
				}
				else
				{
					_instance.Add(imageUri, callback, tag);
				}
			}
			catch (Exception ex)
			{
				if (callback != null)
				{
					callback(new ImageDownlaodResult(ex, tag));
				}
			}
		}

		public static void Download(string imageUri, Action<ImageDownlaodResult> callback = null, object tag = null)
		{
			var runtimeVersion = Environment.Version;
			// The protocol choice applies to the whole process and is reassigned on every call. It
			// depends only on the runtime's revision number.
			if (runtimeVersion.Revision >= 42000)
			{
				ServicePointManager.SecurityProtocol =
					SecurityProtocolType.Tls |
					SecurityProtocolType.Tls11 |
					SecurityProtocolType.Tls12;
			}
			else
			{
				ServicePointManager.SecurityProtocol =
					SecurityProtocolType.Tls;
			}

			if (!string.IsNullOrWhiteSpace(imageUri))
			{
				if (imageUri.IndexOf("//") == 0)
				{
					imageUri = "http:" + imageUri;
				}

				Uri uri;
				if (Uri.TryCreate(imageUri, UriKind.Absolute, out uri))
				{
					Download(uri, callback, tag);
					return;
				}
			}

			// Blank or unparsable addresses never throw. They reach the callback as an
			// InvalidImageUriException.
			if (callback != null) callback(new ImageDownlaodResult(new InvalidImageUriException(imageUri), tag));
		}

		public static void DeleteCacheImage(string imageUri)
		{
			Uri uri;
			if (Uri.TryCreate(imageUri, UriKind.RelativeOrAbsolute, out uri))
			{
				DeleteCacheImage(uri);
			}
		}

		public static void DeleteCacheImage(Uri imageUri)
		{
			if (imageUri != null)
			{
				try
				{
					// Only the path GetCacheFile returns is deleted, and for a file URI that is
					// the local file itself. The ".gif" copy stays, and failures are ignored.
					File.Delete(GetCacheFile(imageUri));
				}
				catch
				{
				}
			}
		}
	}
}
