/*
 * Wraps one image address for a caller: Start hands the address to ImageDownloader.Download with
 * OnDownloadCompleted as the callback, which marks the item completed and forwards the result to
 * the optional callback given at construction.
 */
using System;

namespace JSON.GTA.Caching
{
	public class ImageDownloadItem
	{
		public ImageDownloadItem(string imageUri, Action<ImageDownlaodResult> downloadCallback = null)
		{
			ImageUri = imageUri;
			IsDownloadCompleted = false;

			_downloadCallback = downloadCallback;
		}

		private Action<ImageDownlaodResult> _downloadCallback;

		public string ImageUri { get; private set; }
		public bool IsDownloadCompleted { get; private set; }

		protected void OnDownloadCompleted(ImageDownlaodResult result)
		{
			IsDownloadCompleted = true;
			if (_downloadCallback != null)
			{
				_downloadCallback.Invoke(result);
			}
		}

		public void Start(object tag = null)
		{
			// Once a result has arrived, further Start calls do nothing, whether that result was a
			// success or an error.
			if (!IsDownloadCompleted)
			{
				ImageDownloader.Download(ImageUri, OnDownloadCompleted, tag);
			}
		}
	}
}
