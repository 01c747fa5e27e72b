/*
 * Signals an address that could not be turned into an absolute URI.
 */
using System;

namespace JSON.GTA.Caching
{
	public class InvalidImageUriException : Exception
	{
		/// <summary>
		/// The message is fixed; the address argument is not stored.
		/// </summary>
		public InvalidImageUriException(string imageUri)
			: base("无效的图片链接")
		{
		}
	}
}
