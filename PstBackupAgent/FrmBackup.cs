/*
 * Backs up a list of files on a worker thread while the form shows per-file and overall progress.
 * Backup builds the copy settings and starts CopyFiles, which records one FileMessage per file,
 * then copies each scheduled file to its destination as a ".tmp" file and renames it when done;
 * with compression, it first gzips the file into a temp folder. The worker reaches the controls
 * only through Invoke, so the window handle must exist before the thread starts. The cancel button
 * sets a shared flag that the worker checks after every chunk and step. After the loop, the
 * collected messages are saved as XML and sent to a reporting server on a separate thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Reflection;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;

namespace Pst_Backup_Agent
{
	public partial class FrmBackup : Form
	{
		/// <summary>
		/// Runs CopyFiles. It is a foreground thread, so the process stays alive until copying,
		/// reporting setup and cleanup finish.
		/// </summary>
		private Thread copyThread;
		/// <summary>
		/// Written by the UI thread in btnCancel_Click and read by the worker, hence volatile. It
		/// is static and nothing here sets it back to false, so after a cancel, a later Backup call
		/// in the same process starts no copy.
		/// </summary>
		private static volatile bool cancelRequired = false;
		/// <summary>
		/// Report records filled by the worker. SendMessagesToServer reads them after the copy loop
		/// ends, on yet another thread.
		/// </summary>
		List<FileMessage> messages = new List<FileMessage>();
		/// <summary>
		/// Its logging switches are set from the settings at the start of Backup, before the worker
		/// logs anything.
		/// </summary>
		Utilities logger = new Utilities();

		public FrmBackup ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Optional image. It must be set before Backup, which is where it is put into the picture
		/// box.
		/// </summary>
		internal Bitmap Logo {
			get{ return _logo;}
			set{ _logo = value; }
		}
		private Bitmap _logo = null;

		/// <summary>
		/// Kept in the same order as the rows of chkLstFilesToBackup, because UpdateUI uses one
		/// index into both.
		/// </summary>
		private List<Utilities.RegistryEntry> FilesToBackup {
			get; set;
		}

		/// <summary>
		/// Entry point, called on the UI thread. It fills the file list, copies the settings into a
		/// CopyParameters value and starts the worker. It returns at once, and the copy runs in the
		/// background.
		/// </summary>
		internal void Backup (List<Utilities.RegistryEntry> filesToBackup, List<Utilities.RegistryEntry> filesToNotBackup, ApplicationSettings localSettings)
		{
			logger.IsLogActivated = localSettings.EventLogActivated;
			logger.LogSeverity = localSettings.EventLogSeverity;
			// A failure to show the logo is only logged; the backup goes on without it.
			if (Logo != null)
			{
				try
				{
					pctBxLogo.Image = Logo;
				}
				catch (Exception ex)
				{
					logger.LogEvent (30000, "Error when setting Logo : " + ex.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
				}
			}

			// Stored so that UpdateUI can rebuild a row's label from its source path once that
			// file is saved.
			FilesToBackup = filesToBackup;

			// Create list for files that will be backuped.
			foreach (Utilities.RegistryEntry entry in filesToBackup)
			{
				// Each row shows the source path and the date of its last successful backup. When
				// the file is saved, UpdateUI changes the date to today's.
				chkLstFilesToBackup.Items.Add (entry.SourcePath + " : " + entry.LastSuccessfulBackup.ToShortDateString ());
			}

			// The worker gets its own copy of the needed settings, so it never touches
			// localSettings.
			CopyParameters parameters = new CopyParameters ();
			parameters.FilesToCopy = filesToBackup;
			parameters.FilesToNotCopy = filesToNotBackup;
			parameters.ClientId = localSettings.ClientID;
			parameters.Compress = localSettings.FilesAndFoldersCompressFiles;
			parameters.DontBackupThroughWan = localSettings.BackupAgentDontBackupThroughtWan;
			parameters.AdditionalSubnets = localSettings.BackupAgentAdditionalSubnets;
			parameters.DefaultPath = localSettings.FilesAndFoldersDestinationPath;
			parameters.ServerName = localSettings.ReportingServer;
			parameters.SetExclusiveNTFSPermissions = localSettings.BackupAgentSetExclusiveNTFSPermissions;
			parameters.AdditionalNTFSFullcontrol = localSettings.BackupAgentAdditionalNTFSFullcontrol;
			parameters.AdditionalNTFSReadWrite = localSettings.BackupAgentAdditionalNTFSReadWrite;

			// The worker is started with the parameters boxed as its object argument; CopyFiles
			// unboxes them.
			copyThread = new Thread (new ParameterizedThreadStart (CopyFiles));
			copyThread.IsBackground = false;
			// The copy thread reaches the window through Invoke, which fails until the window has a
			// handle: it is made here, before the thread starts, when files are to be copied and
			// the window will be shown.
			if (filesToBackup.Count > 0)
			{
				CreateHandle ();
			}

			// After an earlier cancel, the thread is not started, so neither OK nor Abort is set
			// as the DialogResult.
			if (!cancelRequired)
			{
				copyThread.Start (parameters);
			}
		}

		/// <summary>
		/// Passed boxed through ParameterizedThreadStart. CopyFiles and SendMessagesToServer each
		/// unbox their own copy, but the lists inside stay shared references.
		/// </summary>
		private struct CopyParameters
		{
			internal List<Utilities.RegistryEntry> FilesToCopy {
				get;
				set;
			}

			internal List<Utilities.RegistryEntry> FilesToNotCopy {
				get;
				set;
			}

			internal string ClientId {
				get;
				set;
			}

			internal bool Compress {
				get;
				set;
			}

			internal bool DontBackupThroughWan {
				get;
				set;
			}

			internal string AdditionalSubnets {
				get;
				set;
			}

			internal string DefaultPath {
				get;
				set;
			}

			internal string ServerName {
				get;
				set;
			}

			internal bool SetExclusiveNTFSPermissions {
				get;
				set;
			}

			internal string AdditionalNTFSReadWrite {
				get;
				set;
			}

			internal string AdditionalNTFSFullcontrol {
				get;
				set;
			}
		}

		/// <summary>
		/// Copy all the files given in parameters.
		/// </summary>
		/// <param name="parameters">Parameters (list of files to copy, client Id, etc.).</param>
		private void CopyFiles (object parameters)
		{
			// These three are declared outside the try so that AbortCopy, after the try, can close
			// the open streams and delete an unfinished destination file.
			string currentFile = string.Empty;
			Stream fileToCompress = null;
			Stream destinationFile = null;

			try
			{

				// Adding marking point into messages collection.
				FileMessage time = new FileMessage ();
				// This bare entry goes first in messages and is written to the report along with
				// the others.
				messages.Add (time);

				CopyParameters copyParameters = (CopyParameters)parameters;

				// Files excluded from this run are still reported: marked Success, not scheduled,
				// with the same start and end time. Size is 0 unless the source exists and its
				// length can be read.
				foreach (Utilities.RegistryEntry entry in copyParameters.FilesToNotCopy)
				{
					FileMessage message = new FileMessage ();
					message.File = entry;
					message.LocalPath = entry.SourcePath;
					message.RemotePath = entry.DestinationPath;
					message.Backup = entry.ToBackup;
					message.ScheduledForBackup = false;
					message.Result = "Success";
					message.Size = 0;
					if (File.Exists (entry.SourcePath))
					{
						try
						{
							FileInfo fileInfo = new FileInfo (entry.SourcePath);
							message.Size = fileInfo.Length;
						}
						catch (Exception ex)
						{
							logger.LogEvent (30000, ex.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
						}
					}
					// Nothing is copied for these files, so the "compressed" size equals the
					// source size.
					message.CompressedSize = message.Size;
					message.Compressed = false;
					message.StartTime = DateTime.Now.ToUniversalTime ();
					message.EndTime = DateTime.Now.ToUniversalTime ();
					messages.Add (message);
				}

				// Scheduled files start as Postponed. Only a successful rename sets Success, and
				// an exception sets Failed. A cancel, or a destination file missing after the
				// copy, leaves Postponed.
				foreach (Utilities.RegistryEntry entry in copyParameters.FilesToCopy)
				{
					FileMessage message = new FileMessage ();
					message.File = entry;
					message.LocalPath = entry.SourcePath;
					// An entry with no destination of its own falls back to the default
					// destination path.
					message.RemotePath = (!string.IsNullOrEmpty (entry.DestinationPath)) ? entry.DestinationPath : copyParameters.DefaultPath;
					message.Backup = true;
					message.ScheduledForBackup = true;
					message.Result = "Postponed";
					message.Size = 0;
					if (File.Exists (entry.SourcePath))
					{
						try
						{
							FileInfo fileInfo = new FileInfo (entry.SourcePath);
							message.Size = fileInfo.Length;
						}
						catch (Exception ex)
						{
							logger.LogEvent (30000, ex.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
						}
					}
					message.CompressedSize = message.Size;
					message.Compressed = copyParameters.Compress;
					message.StartTime = DateTime.Now.ToUniversalTime ();
					messages.Add (message);
				}

				// Each file owns 100 units of the overall bar. For example, with 3 files the
				// maximum is 300, and the second file at 40% shows 140.
				prgBarOverallProgress.Maximum = copyParameters.FilesToCopy.Count * 100;

				// This counts scheduled files, whether copied, failed or postponed, not positions in
				// messages. It is the row in chkLstFilesToBackup and FilesToBackup and the slot in
				// the overall bar.
				int index = 0;
				logger.LogEvent (30000, copyParameters.FilesToCopy.Count.ToString () + " PST files to backup.", 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
				// Walks messages by position. The excluded entries have ScheduledForBackup false,
				// so they are skipped here.
				for (int messageIndex = 0; messageIndex < messages.Count; messageIndex++)
				{
					if (messages[messageIndex].Backup && messages[messageIndex].ScheduledForBackup)
					{
						// Copies when the WAN rule is off, or when the destination is not judged a
						// WAN link. IsWanLink is not called at all when the rule is off.
						if (!copyParameters.DontBackupThroughWan || !Utilities.IsWanLink (messages[messageIndex].RemotePath, copyParameters.AdditionalSubnets))
						{
							logger.LogEvent (30000, "Starting to treat : " + messages[messageIndex].LocalPath, 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
							// If this returns null after its retries, the first read throws, and
							// the catch below records the file as Failed.
							fileToCompress = OpenFile (messages[messageIndex].LocalPath);

							if (!string.IsNullOrEmpty (messages[messageIndex].RemotePath))
							{
								currentFile = Utilities.TranslateDestinationFolder (messages[messageIndex].RemotePath);
							}
							else
							{
								currentFile = Utilities.TranslateDestinationFolder (copyParameters.DefaultPath);
							}

							// Need to had .tmp to the filename.
							// Will be renamed after copy is completed (to avoid uncompleted archive file problems).
							currentFile += "\\" + Utilities.GetFilenameFromFullPath (messages[messageIndex].LocalPath) + ".tmp";

							logger.LogEvent (30000, "Destination path is : " + currentFile, 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");

							try
							{
								// Try to test if destination folder exists.
								FileInfo fileInfo = new FileInfo (currentFile);
								// If the folder cannot be created, the error is swallowed here.
								// Creating the destination stream then throws, and the file is
								// marked Failed.
								if (!fileInfo.Directory.Exists)
								{
									try
									{
										Utilities.CreateFolderWithNTFSPermissions (fileInfo.Directory.FullName, copyParameters.SetExclusiveNTFSPermissions, copyParameters.AdditionalNTFSFullcontrol, copyParameters.AdditionalNTFSReadWrite, logger);
									}
									catch (Exception) { }
								}

								// Removes a ".tmp" file left by an earlier interrupted run before
								// a new one is written.
								Utilities.DeleteFile (currentFile);

								// Resets the current-file bar to 0. The -1 leaves the overall bar
								// and the file list alone.
								this.Invoke (new Action (() =>
									{
										UpdateUI (0, -1, false);
									}));

								// These flags tell CopyFile how to scale progress. Without
								// compression, one pass covers 0–100%. With compression, the gzip
								// pass covers 0–50% and the copy of the .gz file covers 50–100%.
								bool compression = false;
								bool copyCompressed = false;
								string tempPath = string.Empty;
								if (copyParameters.Compress)
								{
									// The .gz file is named after the source file, such as
									// "mail.pst.gz", inside the temp folder.
									tempPath = Utilities.GetTempFolder ();
									string filename = new FileInfo (messages[messageIndex].LocalPath).Name;
									// CopyFile closes this GZipStream, which writes the gzip
									// trailer. Only then is the .gz file complete for the reopen
									// below. The using closes it when CopyFile throws.
									using (Stream compressFileStream = new GZipStream (File.Create (tempPath + filename + ".gz"), CompressionMode.Compress))
									{
										logger.LogEvent (30000, "Starting to Compress : " + messages[messageIndex].LocalPath, 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
										CopyFile (fileToCompress, compressFileStream, index, true, false);
									}
									// The finished .gz file becomes the source of the second pass.
									// CopyFile has already closed the original source stream, and
									// this new stream is the one the finally block closes.
									fileToCompress = new FileStream (tempPath + filename + ".gz", FileMode.Open);
									compression = true;
									copyCompressed = true;
								}

								// A cancel during compression skips the copy to the destination.
								if (!cancelRequired)
								{
									// FileMode.Create truncates any existing ".tmp" file at this
									// path.
									destinationFile = new FileStream (currentFile, FileMode.Create);
									logger.LogEvent (30000, "Starting to copy to final destination : " + messages[messageIndex].LocalPath, 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
									CopyFile (fileToCompress, destinationFile, index, compression, copyCompressed);
								}

								if (copyParameters.Compress)
								{
									// The temp folder is removed after each compressed file,
									// whether or not it was copied.
									Utilities.DeleteFolder (tempPath);
								}

								// This is overwritten by the finally block below.
								messages[messageIndex].EndTime = DateTime.Now.ToUniversalTime ();

								// Little sleep to let the UI refresh itself.
								Thread.Sleep (1000);
								// On cancel, the loop ends via break. The finally block still
								// runs, and index is not advanced.
								if (!cancelRequired)
								{
									logger.LogEvent (15, messages[messageIndex].LocalPath + " has been successfully saved", 1, EventLogEntryType.Information, "Application", "Pst Backup 2013");
									// Rename Temp file to .pst file.
									FileInfo destinationFileInfo = new FileInfo (currentFile);
									if (destinationFileInfo.Exists)
									{
										// Removing the last extension drops ".tmp": "mail.pst.tmp"
										// becomes "mail.pst". With compression, it becomes
										// "mail.pst.gz" instead.
										string newFilename = Path.ChangeExtension (currentFile, null);
										if (copyParameters.Compress)
										{
											newFilename = Path.ChangeExtension (currentFile, ".gz");
										}

										// File.Move throws if the target exists, so an older
										// backup with the same name is deleted first.
										Utilities.DeleteFile (newFilename);
										File.Move (currentFile, newFilename);

										messages[messageIndex].Result = "Success";
										FileInfo destinationFileInfo2 = new FileInfo (newFilename);
										// Records the size actually stored at the destination. For
										// an uncompressed copy, this is the copied size.
										messages[messageIndex].CompressedSize = destinationFileInfo2.Length;
									}

									// Reset currentFile.
									currentFile = string.Empty;
									// Writes LastSuccessfulBackup for the file's registry entry,
									// then fills the file's bar slot and ticks its row.
									UpdateRegistry (messages[messageIndex].File);
									this.Invoke (new Action (() =>
										{
											UpdateUI (100, index, true);
										}));

									// little sleep to let the UI refresh itself.
									Thread.Sleep (1000);
								}
								else
								{
									break;
								}
							}
							catch (Exception ex)
							{
								// Any failure while creating the folder, copying, compressing or
								// renaming lands here. Only this file is marked Failed, and the
								// loop moves on to the next one.
								logger.LogEvent (30000, "An Error occurs while copying " + messages[messageIndex].LocalPath + " to " + messages[messageIndex].RemotePath + ".\r\n" + ex.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
								messages[messageIndex].Result = "Failed : " + ex.Message;
							}
							finally
							{
								// Closes the source and destination streams on success, failure or
								// break alike.
								CloseFiles (fileToCompress, destinationFile);
								messages[messageIndex].EndTime = DateTime.Now.ToUniversalTime ();
							}
						}
						else
						{
							// No stream is opened for a file held back by the WAN rule. It keeps
							// its row and bar slot empty.
							messages[messageIndex].EndTime = DateTime.Now;
							messages[messageIndex].Result = "Postponed due to Wan Policy";
							logger.LogEvent (30000, messages[messageIndex].LocalPath + " will not be save due to Wan Policy.", 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
						}

						// Every scheduled file keeps its own row, copied, failed or postponed.
						index++;
					}
				}

				// Hiding the form (simimule a closeing).
				this.Invoke (new Action (() =>
					{
						// Runs on the UI thread because the worker may not touch the form
						// directly.
						this.Hide ();

						btnCancel.Enabled = false;
					}));

			}
			catch (Exception ex)
			{
				// An error outside the per-file handling stops the loop, but the report, the
				// shutdown prompt and the cleanup below still run.
				logger.LogEvent (30000, ex.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
			}

			// Check if cancel was requested.
			if (cancelRequired)
			{
				// currentFile is emptied after each successful rename, so only an unfinished
				// destination file is deleted here.
				AbortCopy (currentFile, fileToCompress, destinationFile);
			}

			// Unboxed again, because the earlier local copy was scoped to the try block.
			CopyParameters finalParameters = (CopyParameters)parameters;
			if (!string.IsNullOrEmpty (finalParameters.ServerName))
			{
				// The report goes out on its own foreground thread, so hiding or closing the form
				// does not cut it short.
				Thread thread = new Thread (new ParameterizedThreadStart (SendMessagesToServer));
				thread.IsBackground = false;
				thread.Start (finalParameters);
			}

			// When the box is ticked, the shutdown dialog opens modally and holds this thread
			// until it closes.
			if (chkBxShutdownOnceFinished.Checked)
			{
				FrmShutdownComputer shutDown = new FrmShutdownComputer (logger);
				shutDown.ShowDialog ();
			}

			// Deletes the parent of the folder that GetTempFolder returns, not just that folder.
			string tmpFolder = Utilities.GetTempFolder ();
			DirectoryInfo di = new DirectoryInfo (tmpFolder);
			Utilities.DeleteFolder (di.Parent.FullName);

			// A cancelled run keeps the Abort result set by AbortCopy.
			if (!cancelRequired)
			{
				DialogResult = System.Windows.Forms.DialogResult.OK;
			}
		}

		/// <summary>
		/// Copies in 1 MB chunks and reports progress after each write. For example, with a 10 MB
		/// source after 3 MB: 30%, or 15% in the gzip pass, or 65% in the pass that copies the .gz
		/// file. An empty source makes the first Read return 0, so nothing is written or reported.
		/// Both streams are closed at the end.
		/// </summary>
		private void CopyFile (Stream sourceFile, Stream outputFile, int index, bool compress, bool copyCompressed)
		{
			// Get file length
			// To send "percentage" to UI refresher.
			int buflen = 1024 * 1024;
			// We'll use a 1MB buffer
			byte[] buf = new byte[buflen];
			long flen = sourceFile.Length;
			long totalBytesCopied = 0;
			int bytesin = 0;
			double percentage = 0;

			while ((bytesin = sourceFile.Read (buf, 0, buflen)) > 0)
			{
				totalBytesCopied = totalBytesCopied + bytesin;
				// The percentage is measured against this stream's own length. In the second pass,
				// that is the length of the .gz file.
				percentage = totalBytesCopied * 100d / flen;

				if (compress)
				{
					// We should get only 50%.
					percentage = percentage / 2;
				}

				if (copyCompressed)
				{
					// Assuming 50% compression Rate
					// Real File Copy will be from 50 to 100 %.
					percentage = percentage + 50;
				}

				outputFile.Write (buf, 0, bytesin);

				// Invoke waits for the UI update to finish, so the captured percentage is still
				// current when it is shown.
				this.Invoke (new Action (() =>
					{
						UpdateUI (percentage, index, false);
					}));

				// The cancel flag is checked only after a chunk is written, so at most one more
				// chunk goes out.
				if (cancelRequired)
				{
					break;
				}
			}

			outputFile.Flush ();

			CloseFiles (sourceFile, outputFile);
		}

		/// <summary>
		/// Saves this run's messages as an XML file in the staging folder, then sends every file
		/// found there, older ones left by failed sends included, and deletes each one once sent.
		/// ServerName must have the form "host:port".
		/// </summary>
		private void SendMessagesToServer (object parameters)
		{
			CopyParameters copyParameters = (CopyParameters)parameters;

			DirectoryInfo stagingFolder = new DirectoryInfo (Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), @"Pst Backup 2013\Messages"));

			logger.LogEvent (30000, messages.Count + " message to send to the report server.", 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");

			// Trimming happens before the new message is saved, so the current run's file is never
			// among those deleted.
			CleanStagingFolder (stagingFolder);

			SaveMessage (messages, copyParameters.ClientId, stagingFolder);

			try
			{
				// Get Server Name or IP address and Port from the full string
				string serverName = copyParameters.ServerName.Substring (0
									, copyParameters.ServerName.IndexOf (':'));
				logger.LogEvent (30000, "Server Name is " + serverName, 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
				int serverPort;
				// The port is the text after the first colon. For example, "srv:5000" gives a host
				// of "srv" (length 3), then 4 characters from position 4, which is "5000". A name
				// with no colon makes the first Substring throw, and the general catch logs it.
				if (int.TryParse (copyParameters.ServerName.Substring (copyParameters.ServerName.IndexOf (':') + 1
										 , (copyParameters.ServerName.Length - serverName.Length) - 1), out serverPort))
				{
					logger.LogEvent (30000, "Server port is : " + serverPort.ToString (), 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
					// The using closes the connection when sending or reading a message throws.
					using (Client client = new Client (serverName, serverPort))
					{
						// Any failure to connect or send leaves the unsent staged files in place
						// for the next run.
						client.Connect ();

						// Send all message stored within the staging folder.
						foreach (FileInfo fileInf in stagingFolder.GetFiles ())
						{
							// Each staged file is read whole and sent as one message. It is
							// deleted only after SendMessage returns.
							StreamReader reader = fileInf.OpenText ();
							string text = reader.ReadToEnd ();
							reader.Close ();

							client.SendMessage (text);

							fileInf.Delete ();
						}

						client.Disconnect ();
					}
				}
				else
				{
					logger.LogEvent (20013, "Unable to parse ServerName and ServerPort. " + copyParameters.ServerName, 3, EventLogEntryType.Error, "Application", "Pst Backup 2013");
				}
			}
			catch (SocketException ex)
			{
				logger.LogEvent (20014, "An error occurs while sending informations to the server. " + ex.Message
							 + ". (" + ex.SocketErrorCode + ")", 3, EventLogEntryType.Error, "Application", "Pst Backup 2013");
				// Staged messages that were not sent stay on disk.
				return;
			}
			catch (Exception ex)
			{
				logger.LogEvent (20014, "An error occurs while sending informations to the server. " + ex.Message, 3, EventLogEntryType.Error, "Application", "Pst Backup 2013");
				return;
			}
		}

		/// <summary>
		/// Trims the staging folder only when its top-level XML files total at least 10 MB
		/// (10,485,760 bytes).
		/// </summary>
		private void CleanStagingFolder (DirectoryInfo stagingFolder)
		{
			if (stagingFolder.Exists)
			{
				long folderSize = GetFolderSize (stagingFolder);

				if (folderSize >= 10 * 1024 * 1024) // 10MB, need to be cleaning.
				{
					logger.LogEvent (30000, "Staging folder needs to be clean.", 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
					CleanFolder (stagingFolder);
				}
			}
		}

		/// <summary>
		/// Sums only the top-level "*.xml" files. A missing folder gives 0, and an error returns
		/// whatever was summed before it.
		/// </summary>
		private long GetFolderSize (DirectoryInfo folder)
		{
			long folderSize = 0;

			try
			{
				if (folder.Exists)
				{
					//Add Size of Files under the Current Folder
					foreach (FileInfo info in folder.GetFiles ("*.xml", SearchOption.TopDirectoryOnly))
					{
						folderSize += info.Length;
					}
				}
			}
			catch (Exception) { }

			logger.LogEvent (30000, "Staging folder size is : " + folderSize.ToString (), 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
			return folderSize;
		}

		/// <summary>
		/// Sorts the XML files oldest first and deletes the older half, rounding down. For example,
		/// with 7 files the 3 oldest go. Count / 2 would be 0 for a single file, so that case
		/// deletes the one file explicitly. One failed deletion is logged and does not stop the
		/// others.
		/// </summary>
		private void CleanFolder (DirectoryInfo folderToClean)
		{
			try
			{
				List<FileInfo> files = new List<FileInfo> ();
				foreach (FileInfo info in folderToClean.GetFiles ("*.xml", SearchOption.TopDirectoryOnly))
				{
					files.Add (info);
				}

				files.Sort (FileComparer);

				if (files.Count != 1)
				{
					for (int i = 0; i < files.Count / 2; i++)
					{
						try
						{
							logger.LogEvent (30000, "Deleting file " + files[i].Name, 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
							files[i].Delete ();
						}
						catch (Exception ex)
						{
							logger.LogEvent (30000, "Unable to delete the file : " + ex.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
						}
					}
				}
				else
				{
					// There is only one file, deleting it.
					try
					{
						logger.LogEvent (30000, "Deleting file " + files[0].Name, 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
						files[0].Delete ();
					}
					catch (Exception ex)
					{
						logger.LogEvent (30000, "Unable to delete the file : " + ex.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
					}
				}
			}
			catch (Exception) { }
		}

		private int FileComparer (System.IO.FileInfo file1, System.IO.FileInfo file2)
		{
			// Orders by creation time, earliest first, so the oldest files lead the list.
			return DateTime.Compare (file1.CreationTime, file2.CreationTime);
		}

		/// <summary>
		/// Writes one XML file named by a new GUID. It holds a header with the client id, the
		/// assembly version and the UTC time, then the computer and user names, then one File
		/// element per entry of the form's messages list. Text fields are escaped with
		/// SecurityElement.Escape. Numbers, booleans and dates use ToString, so their format
		/// follows the current culture. Errors are logged, and nothing is rethrown.
		/// </summary>
		private void SaveMessage (List<FileMessage> messagesToSave, string clientID, DirectoryInfo destinationFolder)
		{
			try
			{
				if (!destinationFolder.Exists)
				{
					destinationFolder.Create ();
				}

				string tmpGuid = Guid.NewGuid ().ToString ();

				Version version = Assembly.GetExecutingAssembly ().GetName ().Version;

				FileInfo desTmpFileInfo = new FileInfo (Path.Combine (destinationFolder.FullName
														 , tmpGuid + ".xml"));

				string logon = Utilities.GetWindowsLogon ();
				string computerName = Utilities.GetComputerName ();

				using (StreamWriter sw = new StreamWriter (desTmpFileInfo.FullName, false))
				{
					sw.WriteLine ("<Message id=" + '"' + tmpGuid + '"' + ">");
					sw.WriteLine ("<Client id=" + '"' + clientID
								  + '"' + " ClientVersion=\"" + version.ToString ()
								  + '"' + " Date=\"" + DateTime.Now.ToUniversalTime ().ToString () + '"' + "/>");
					sw.WriteLine ("<ComputerName>" + System.Security.SecurityElement.Escape (computerName) + "</ComputerName>");
					sw.WriteLine ("<UserName>" + System.Security.SecurityElement.Escape (logon) + "</UserName>");

					foreach (FileMessage message in messages)
					{
						sw.WriteLine ("<File>");
						sw.WriteLine ("<LocalPath>" + System.Security.SecurityElement.Escape (message.LocalPath) + "</LocalPath>");
						sw.WriteLine ("<RemotePath>" + System.Security.SecurityElement.Escape (message.RemotePath) + "</RemotePath>");
						sw.WriteLine ("<Backup>" + message.Backup.ToString () + "</Backup>");
						sw.WriteLine ("<ScheduledForBackup>" + message.ScheduledForBackup.ToString () + "</ScheduledForBackup>");
						sw.WriteLine ("<Result>" + System.Security.SecurityElement.Escape (message.Result) + "</Result>");
						sw.WriteLine ("<Size>" + message.Size.ToString () + "</Size>");
						sw.WriteLine ("<CompressedSize>" + message.CompressedSize.ToString () + "</CompressedSize>");
						sw.WriteLine ("<Compressed>" + message.Compressed.ToString () + "</Compressed>");
						sw.WriteLine ("<StartTime>" + message.StartTime.ToUniversalTime ().ToString () + "</StartTime>");
						sw.WriteLine ("<EndTime>" + message.EndTime.ToUniversalTime ().ToString () + "</EndTime>");
						sw.WriteLine ("</File>");
					}

					sw.WriteLine ("</Message>");

					sw.Flush ();
					sw.Close ();
				}
			}
			catch (Exception ex)
			{
				logger.LogEvent (20011, "An error occurs while saving a message for the server, before it can be send. " + ex.Message, 3, EventLogEntryType.Error, "Application", "Pst Backup 2013");
			}
		}

		/// <summary>
		/// Makes up to 5 read-only attempts, 1 second apart. FileStream's default sharing here is
		/// read-only, so a file that another process holds open for writing fails each try. Returns
		/// null if all five fail.
		/// </summary>
		private FileStream OpenFile (string filePath)
		{
			FileStream file = null;
			for (int i = 0; i < 5; i++)
			{
				try
				{
					logger.LogEvent (30000, "Trying to open " + filePath + " for backuping.", 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
					file = new FileStream (filePath, FileMode.Open, FileAccess.Read);
				}
				catch (Exception ex)
				{
					logger.LogEvent (30000, "Can't open file : " + filePath + ". " + ex.Message, 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
					Thread.Sleep (1000);
					continue;
				}
				break;
			}
			return file;
		}

		/// <summary>
		/// Must run on the UI thread, which is why the worker calls it through Invoke. The current
		/// bar is capped at 100. The overall bar shows the percentage plus index × 100, capped at
		/// its maximum: index 2 at 65% gives 265. An index of -1 skips the overall bar and the
		/// list.
		/// </summary>
		private void UpdateUI (double percentageCurrentFile, int valueOverAllProgression, bool updateFileList)
		{
			prgBarCurrentFile.Value = Math.Min ((int)percentageCurrentFile, 100);
			if (valueOverAllProgression != -1)
			{
				prgBarOverallProgress.Value = Math.Min (((int)percentageCurrentFile) + (valueOverAllProgression * 100), prgBarOverallProgress.Maximum);
				if (updateFileList)
				{
					// The row is relabelled before it is ticked: under Mono, replacing an item clears its tick.
					chkLstFilesToBackup.Items[valueOverAllProgression] = FilesToBackup[valueOverAllProgression].SourcePath + " : " + DateTime.Today.ToShortDateString ();
					chkLstFilesToBackup.SetItemChecked (valueOverAllProgression, true);
					chkLstFilesToBackup.Refresh ();
				}
				prgBarOverallProgress.Refresh ();
			}
			prgBarCurrentFile.Refresh ();
		}

		/// <summary>
		/// Stores the current local time as LastSuccessfulBackup under the entry's full registry
		/// path. A failure is only logged, and the backup result is not changed.
		/// </summary>
		private void UpdateRegistry (Utilities.RegistryEntry regEntry)
		{
			try
			{
				logger.LogEvent (30000, "Updating 'LastSuccessfulBackup' value in " + regEntry.FullRegistryPath, 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
				Microsoft.Win32.Registry.SetValue (regEntry.FullRegistryPath, "LastSuccessfulBackup", DateTime.Now);
			}
			catch (Exception ex)
			{
				logger.LogEvent (30000, ex.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
			}
		}

		/// <summary>
		/// Closes the open streams, deletes the unfinished destination file if one is named, and
		/// marks the dialog result as Abort.
		/// </summary>
		private void AbortCopy (string currentFile, Stream uncompressedFile, Stream outputFile)
		{
			logger.LogEvent (30000, "Aborting copy.", 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
			CloseFiles (uncompressedFile, outputFile);
			if (!string.IsNullOrEmpty (currentFile))
			{
				Utilities.DeleteFile (currentFile);
			}
			DialogResult = System.Windows.Forms.DialogResult.Abort;
		}

		/// <summary>
		/// Disables Cancel while the streams close and enables it again afterwards. Any error is
		/// swallowed, which leaves the button disabled.
		/// </summary>
		private void CloseFiles (Stream uncompressedFile, Stream outputFile)
		{
			try
			{
				btnCancel.Enabled = false;
				if (uncompressedFile != null)
				{
					uncompressedFile.Close ();
				}

				if (outputFile != null)
				{
					outputFile.Close ();
				}

				btnCancel.Enabled = true;
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Only raises the flag. The worker stops after its current chunk or step, and the button
		/// stays disabled so the request cannot be repeated.
		/// </summary>
		private void btnCancel_Click (object sender, EventArgs e)
		{
			logger.LogEvent (11, "User has press 'Cancel' button.", 1, EventLogEntryType.Information, "Application", "Pst Backup 2013");
			btnCancel.Enabled = false;
			cancelRequired = true;
		}
	}
}
