/*
 * Keeps one shared Sparkle update checker in static state. CheckUpdate creates it on the first
 * call, and later calls, like CheckHasUpdate, only reload the UpdateServer address and call
 * Continue. Because of this, CheckHasUpdate needs CheckUpdate to have run first. The checker's
 * RequireUpdate and NoUpdate events are forwarded as static events, and every detected update is
 * set to download and install.
 */
using JSON.GTA.Install.Core;
using JSON.GTA.Update.Core;
using JSON.GTA.Verification;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace JSON.GTA.View.Utility
{
	public static class SoftWareUpdate
	{
		/// <summary>
		/// sparkle instance
		/// </summary>
		static Sparkle _sparkle;
		/// <summary>
		/// Set only by the first CheckUpdate call; the downloadPath of later calls is ignored.
		/// </summary>
		public static string DownlaoadPath = null;

		/// <summary>
		/// on required update event
		/// </summary>
		public static event EventHandler<RequireUpdateEventArgs> RequireUpdate;

		/// <summary>
		/// on no update event
		/// </summary>
		public static event EventHandler NoUpdate;

		static public Sparkle GetUpdateInstance()
		{
			return _sparkle;
		}
		static public void CheckHasUpdate()
		{
			var updateServer = ConfigurationManager.AppSettings["UpdateServer"];
			_sparkle._AppCastUrl = updateServer;
			_sparkle.Continue();
		}
		static public void CheckUpdate(string mainExeFilePath, string downloadPath)
		{
			var updateServer = ConfigurationManager.AppSettings["UpdateServer"];
			if (_sparkle == null)
			{
				DownlaoadPath = downloadPath;
				// Runs before the checker is built, so AppContext.Version is filled in first.
				GetCurretnVersion();
				// Sets the static executable directory from the main executable's folder.
				Sparkle.ExecDirecotry = Path.GetDirectoryName(mainExeFilePath);
				_sparkle = new Sparkle(updateServer, mainExeFilePath)
				{
					ShowDiagnosticWindow = false,
					TrustEverySSLConnection = false,
				};
				_sparkle.RequireUpdate += new EventHandler<RequireUpdateEventArgs>(_sparkle_RequireUpdate);
				_sparkle.NoUpdate += new EventHandler(_sparkle_NoUpdate);
				_sparkle.updateDetected += new UpdateDetected(_sparkle_updateDetected);
				_sparkle.StartLoop(true);
			}
			else
			{
				_sparkle._AppCastUrl = updateServer;
				_sparkle.Continue();
			}
		}

		static void _sparkle_NoUpdate(object sender, EventArgs e)
		{
			// With no subscribers, the notification is dropped.
			if (NoUpdate != null)
			{
				NoUpdate(sender, e);
			}
		}

		/// <summary>
		/// Returns true only when Downloads.xml exists in execPath and its root element has at
		/// least one child node. A missing file gives false, while malformed content makes LoadXml
		/// throw.
		/// </summary>
		static public bool HasUnDownloadTask(string execPath)
		{
			bool result = false;
			var unDownloadFileListPath = Path.Combine(execPath, "Downloads.xml");
			if (File.Exists(unDownloadFileListPath))
			{
				// FileShare.ReadWrite lets the file be read while another process still has it
				// open for writing.
				using (FileStream fs = new FileStream(unDownloadFileListPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					using (TextReader streamReader = new StreamReader(fs))
					{
						string content = streamReader.ReadToEnd();
						
						XmlDocument xnl = new XmlDocument();
						// With no resolver, external resources referenced by the XML are not
						// fetched.
						xnl.XmlResolver = null;
						xnl.LoadXml(content);
						if (xnl.DocumentElement.HasChildNodes)
						{
							result = true;
						}
					}
				}
			}
			return result;
		}
		static void _sparkle_RequireUpdate(object sender, RequireUpdateEventArgs e)
		{
			var hasUnDownloadTask = HasUnDownloadTask(AppContext.ExecPath);
			// This amounts to starting the installer when pending downloads exist or when
			// InstallManage knows no packages.
			if (hasUnDownloadTask || (!hasUnDownloadTask && InstallManage.Instance.Packages.Count<=0))
			{
				Process.Start(Path.Combine(AppContext.ExecPath, "JSON.GTA.Install.exe"));
			}

			// Subscribers are notified only after the installer launch decision has been made.
			if (RequireUpdate != null)
			{
				RequireUpdate(sender, e);
			}
		}
		static private void GetCurretnVersion()
		{
			NetSparkleAssemblyAccessor asmA = new NetSparkleAssemblyAccessor(AppContext.ExecFile, true);
			AppContext.Version = asmA.AssemblyVersion;
			// The same assembly version is copied into both AppContext and the exception type's
			// static Version.
			JSON.GTA.Exceptions.NORSALIOException.Version = asmA.AssemblyVersion;
		}

		static public void StopLoop()
		{
			// Does nothing if CheckUpdate has never created the checker.
			if (_sparkle != null)
			{
				_sparkle.StopLoop();
			}
		}

		static void _sparkle_updateDetected(object sender, UpdateDetectedEventArgs e)
		{
			// Every detected update is answered with download-and-install, so no other action is
			// chosen here.
			e.NextAction = nNextUpdateAction.nuaDownloadAndInstallUpdate;
		}

	}
}
