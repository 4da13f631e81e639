using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model;


namespace QuariNex.Components.Model
{
	/// <summary>
	/// Coordinates use of a shared folder through two files. The lock file, held open exclusively,
	/// is the lock. The status file records the holder's user, machine, time and action.
	/// </summary>
	public class CPIStatusFile
	{
		const string CPIStatusInfoFileName = "cpistatus.info";
		const string CPIStatusInfoLockFileName = "cpistatus.lock";
		private string _cpiStatusFileFolder = string.Empty;
		private string _cpiStatusPCName = Environment.MachineName;
		private string _cpiStatusFileUser = Environment.UserName;
		/// <summary>
		/// Until ReadStatusFile runs, these fields describe the local user and machine. After it
		/// runs, they describe whoever holds the folder.
		/// </summary>
		private string _cpiStatusFileDateTime = DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss");
		private string _cpiStatusFileAction = string.Empty;
		private string _cpiStatusMyFileAction = string.Empty;

		private FileStream _cpiStatusLockFileStream;

		// returns a new byte array from a string
		byte[] StringToByteArray(string str)
		{
			// The encoding is created without a byte order mark, so the returned bytes are the
			// string content only.
			UTF8Encoding encoding = new UTF8Encoding(false);
			return encoding.GetBytes(str);
		}

		// returns a string from a byte array
		string ByteArrayToString(byte[] bArr)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			return encoding.GetString(bArr);
		}

		#region Public properties
		public string User
		{
			get { return _cpiStatusFileUser; }

		}

		public string PC
		{
			get { return _cpiStatusPCName; }

		}
		public string Since
		{
			get { return _cpiStatusFileDateTime; }
		}

		public string Folder
		{
			get { return _cpiStatusFileFolder ; }
			set { _cpiStatusFileFolder = value; }
		}

		public string Action
		{
			get { return _cpiStatusFileAction; }
			set { _cpiStatusFileAction = value; }
		}

		public string myAction
		{
			get { return _cpiStatusMyFileAction; }
			set { _cpiStatusMyFileAction = value; }
		}

		public ErrorNo Claim(string action)
		{
			ErrorNo ret = ErrorNo.noAccess;

			string cpiStatusLockFileName = Path.Combine(_cpiStatusFileFolder, CPIStatusInfoLockFileName);

			try
			{
				// FileShare.None makes the open stream the lock: while it stays open, another
				// claimant's open fails and lands in a catch below.
				_cpiStatusLockFileStream = new FileStream(cpiStatusLockFileName, FileMode.Create, FileAccess.Write, FileShare.None);

				// The status file is written only once the lock is held; a claim that cannot write
				// it lets the lock go again.
				ret = UpdateStatusFile(action);
				if (ret != ErrorNo.claimed)
				{
					Release();
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				// Write to Log how to read logged message string
				Debug.WriteLine("CPIStatusFile.UnauthorizedAccessException:\n" + ex.Message);
				ret = ReadStatusFile();
				ret = ErrorNo.noAccess;
			}
			catch (Exception ex)
			{
				// Write to Log how to read logged message string
				Debug.WriteLine("CPIStatusFile.Exception:\n" + ex.Message);
				// Reports inUse with the holder's details when the status file is readable,
				// otherwise noAccess.
				ret = ReadStatusFile();
			}
			return ret;
		}

		public ErrorNo UpdateStatusFile(string action)
		{
			ErrorNo ret = ErrorNo.noAccess;

			// An empty action keeps the action this instance recorded before.
			if (action != string.Empty)
			{
				_cpiStatusMyFileAction = action;
			}

			try
			{
				_cpiStatusFileUser = Environment.UserName;
				// DateTime ISO 8601
				// https://en.wikipedia.org/wiki/ISO_8601
				_cpiStatusFileDateTime = DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss");
				_cpiStatusPCName = Environment.MachineName;

				string cpiStatusInfoFileName = Path.Combine(_cpiStatusFileFolder, CPIStatusInfoFileName);
				FileStream fs = null;
				StreamWriter swf;

				try
				{
					// FileMode.Create truncates any earlier record. The four lines are written as
					// UTF-16 in the order user, PC, time, action, which is the order
					// ReadStatusFile expects.
					fs = new FileStream(cpiStatusInfoFileName, FileMode.Create, FileAccess.ReadWrite);
					swf = new StreamWriter(fs, System.Text.Encoding.Unicode);
					swf.WriteLine(_cpiStatusFileUser);
					swf.WriteLine(_cpiStatusPCName);
					swf.WriteLine(_cpiStatusFileDateTime);
					swf.WriteLine(_cpiStatusMyFileAction);
					swf.Flush();
					swf.Close();
					ret = ErrorNo.claimed;
				}
				catch (Exception ex)
				{
					// Write to Log how to read logged message string
					Debug.WriteLine("CPIStatusFile.Exception1:\n" + ex.Message);
					ret = ErrorNo.noAccess;
					if (fs != null)
					{
						fs.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				// Write to Log how to read logged message string
				Debug.WriteLine("CPIStatusFile.Exception2:\n" + ex.Message);
				ret = ErrorNo.noAccess;
			}
			return ret;
		}

		public ErrorNo ReadStatusFile()
		{
			ErrorNo ret = ErrorNo.noAccess;
			try
			{
				string cpiStatusInfoFileName = Path.Combine(_cpiStatusFileFolder, CPIStatusInfoFileName);

				FileStream fs = new FileStream(cpiStatusInfoFileName, FileMode.Open, FileAccess.Read);
				StreamReader sr = new StreamReader(fs, System.Text.Encoding.Unicode);
				_cpiStatusFileUser = sr.ReadLine();
				_cpiStatusPCName = sr.ReadLine();
				_cpiStatusFileDateTime = sr.ReadLine();
				// The stored action goes to Action, not myAction, so the other holder's action
				// stays apart from this instance's own.
				_cpiStatusFileAction = sr.ReadLine();

				sr.Close();

				// inUse means another holder's record was read.
				ret = CPIStatusFile.ErrorNo.inUse;

			}
			catch (Exception ex)
			{
				// Write to Log how to read logged message string
				Debug.WriteLine("CPIStatusFile.Exception3:\n" + ex.Message);
				ret = CPIStatusFile.ErrorNo.noAccess;
			}
			return ret;
		}

		public void Release()
		{
			// Release CPI Status File
			// Write to Log how to read logged message string
			Debug.WriteLine("CPIStatusFile: Release");

			try
			{
				if (_cpiStatusLockFileStream != null)
				{
					// The stream is closed before the delete so this process no longer holds the
					// file.
					_cpiStatusLockFileStream.Close();
					try
					{
						File.Delete(_cpiStatusLockFileStream.Name);
					}
					catch (Exception ex)
					{
						// Write to Log how to read logged message string
						Debug.WriteLine("CPIStatusFile: Release Exception1:\n" + ex.Message);
					}
					// Cleared so a second Release does nothing.
					_cpiStatusLockFileStream = null;
				}
			}
			catch (Exception ex)
			{
				// Write to Log how to read logged message string
				Debug.WriteLine("CPIStatusFile: Release Exception2:\n" + ex.Message);
				_cpiStatusLockFileStream = null;
			}
		}

		public enum ErrorNo { claimed, inUse, noAccess };
		#endregion

	}
}
