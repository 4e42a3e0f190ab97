using System;
using System.IO;
using System.Threading;

namespace Torrovik.Keyboard.Programmer
{
	internal class Watcher
	{
		FileSystemWatcher _watcher;
		string _path;
		DateTime _lastWriteTime;
		readonly object _lastWriteLock = new object();

		public event EventHandler FileChanged;

		public void Watch(string path)
		{
			_path = path;
			// Any earlier watcher is turned off first, so FileChanged stops firing for it.
			if (_watcher != null)
			{
				_watcher.EnableRaisingEvents = false;
				_watcher.Dispose();
				_watcher = null;
			}

			if (File.Exists(path))
			{
				// The whole folder is watched for .xml writes. Events for other files are dropped
				// in Watcher_Changed.
				_watcher = new FileSystemWatcher(Path.GetDirectoryName(path))
				{
					NotifyFilter = NotifyFilters.LastWrite,
					Filter = "*.xml",
				};

				// Add event handlers.
				_watcher.Changed += new FileSystemEventHandler(Watcher_Changed);

				// Begin watching.
				_watcher.EnableRaisingEvents = true;
			}
		}

		private void Watcher_Changed(object sender, FileSystemEventArgs e)
		{
			// Paths are compared case-insensitively.
			if (string.Compare(e.FullPath, _path, true) != 0)
			{
				// not our file
				return;
			}
			
			// hack : this is used to wait for the file to finish copying
			Func<FileInfo, bool> isFileLocked = file => {
				FileStream stream = null;
				try
				{
					// An exclusive read-write open throws IOException while another process still
					// holds the file.
					stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
				} 
				catch (IOException) {
					//the file is unavailable because it is:
					//still being written to
					//or being processed by another thread
					//or does not exist (has already been processed)
					return true;
				}
				finally
				{
					if (stream != null)
						stream.Close();
				}

				//file is not locked
				return false;
			};

			var fileInfo = new FileInfo(e.FullPath);
			// The first event of a write can come before the writer holds the file, as it empties it.
			Thread.Sleep(100);
			// This blocks the watcher's thread-pool thread, checking every 500 ms. FileChanged is
			// raised on that thread, not the UI thread.
			while (isFileLocked(fileInfo)) 
			{
				// A file deleted or renamed meanwhile never comes free under this name.
				if (!File.Exists(e.FullPath))
				{
					return;
				}
				Thread.Sleep(500);
			}

			// One write can raise several Changed events, on several threads at once; FileChanged
			// is raised once for each time the file was written.
			lock (_lastWriteLock)
			{
				if (fileInfo.LastWriteTimeUtc == _lastWriteTime)
				{
					return;
				}
				_lastWriteTime = fileInfo.LastWriteTimeUtc;
			}

			FileChanged?.Invoke(this, new EventArgs());
		}
	}
}
