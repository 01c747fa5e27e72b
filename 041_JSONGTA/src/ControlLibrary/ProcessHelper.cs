/*
 * Opens folders, files and URLs through the Windows shell, and when a launch fails it copies the
 * path or URL to the clipboard and shows a message asking the user to open it by hand. Each method
 * wraps its launch in a try/catch, so launch exceptions are not passed back to the caller. The one
 * exception is the string overload of OpenUri, which throws on a blank argument before trying
 * anything. That overload sends file URIs to OpenFile and all other URIs to WebUtility.OpenUri.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
	/// <summary>
	/// 处理资源调度帮助类
	/// </summary>
	public static class ProcessHelper
	{
		#region -- 调度目录 --

		/// <summary>
		/// 调度目录
		/// </summary>
		/// <param name="directoryPath"></param>
		public static void OpenDirectory(string directoryPath)
		{
			try
			{
				//  打开文件夹
				Process.Start(directoryPath);
			}
			catch
			{
				// The bare catch handles any exception from Process.Start, such as a path that
				// does not exist.
				ClipboardUtility.SetText(directoryPath);
				MessageBoxHelper.ShowMessage("打开文件夹异常，已将文件夹路径复制到剪切板，请手动打开。");
			}
		}

		#endregion

		#region -- 调度文件 --

		/// <summary>
		///  调度文件——选中文件
		/// </summary>
		/// <param name="fileName">要进行选中的文件绝对路径</param>
		public static void OpenFileSelect(string fileName)
		{
			try
			{
				// If the file is gone, the parent folder is opened instead of failing outright.
				if (File.Exists(fileName))
				{
					// The explorer "/select," switch opens the folder with the file highlighted;
					// the quotes keep paths that contain spaces in one argument.
					Process.Start("explorer", "/select,\"" + fileName + "\"");
				}
				else
				{
					Process.Start(Path.GetDirectoryName(fileName));
				}
			}
			catch
			{
				ClipboardUtility.SetText(fileName);
				MessageBoxHelper.ShowMessage("打开文件异常，已将文件路径复制到剪切板，请手动打开。");
			}
		}

		/// <summary>
		///  调度文件
		/// </summary>
		/// <param name="fileName">要打开文件的绝对路径,包含盘符</param>
		public static void OpenFile(string fileName)
		{
			try
			{
				// The "open" verb lets the shell pick the program associated with the file's
				// extension.
				new Process
				{
					StartInfo =
					{
						FileName = fileName,
						Verb = "open",
						CreateNoWindow = true
					}
				}.Start();
			}
			catch
			{
				ClipboardUtility.SetText(fileName);
				MessageBoxHelper.ShowMessage("打开文件异常，已将文件路径复制到剪切板，请手动打开。");
			}
		}

		#endregion

		#region -- 调度URL --

		/// <summary>
		/// 在浏览器打开——URL地址
		/// </summary>
		/// <param name="uriString">要在浏览器打开的URL地址</param>
		public static void OpenUri(string uriString)
		{
			// Blank input throws instead of taking the clipboard fallback that the other failure
			// paths use.
			if (string.IsNullOrWhiteSpace(uriString))
			{
				throw new System.ArgumentNullException("uriString");
			}

			System.Uri uri;
			// The input is passed through StringUtility.CompletionUri before it is parsed as
			// absolute; the fallbacks copy the caller's raw string, not the completed one.
			if (System.Uri.TryCreate(StringUtility.CompletionUri(uriString), System.UriKind.Absolute, out uri))
			{
				try
				{
					if (uri.IsFile)
					{
						OpenFile(uri.LocalPath);
					}
					else
					{
						WebUtility.OpenUri(uri, false);
					}
				}
				catch
				{
					ClipboardUtility.SetText(uriString);
					MessageBoxHelper.ShowMessage("打开URL异常，已将URL地址复制到剪切板，请手动通过浏览器打开。");
				}
			}
			else
			{
				ClipboardUtility.SetText(uriString);
				MessageBoxHelper.ShowMessage("打开URL异常，已将URL地址复制到剪切板，请手动通过浏览器打开。");
			}
		}

		/// <summary>
		///  在浏览器打开——URL地址
		/// </summary>
		/// <param name="uri">要在浏览器打开的URL地址</param>
		public static void OpenUri(System.Uri uri)
		{
			// Unlike the string overload, this one does not check IsFile or blank input.
			try
			{
				WebUtility.OpenUri(uri, false);
			}
			catch
			{
				ClipboardUtility.SetText(uri.OriginalString);
				MessageBoxHelper.ShowMessage("打开URL异常，已将URL地址复制到剪切板，请手动通过浏览器打开。");
			}
		}

		#endregion
	}
}
