/*
 * Command-line entry point that turns its first argument into either a queue action
 * (create-restore-point, rollback, commit, execute) or a single file operation, and returns 0 or
 * -1 as the process exit code. Queue actions load a stored virtual operation queue from the file
 * named by args[2] into the VirtualOperationManager singleton, then build a RestorePoint over that
 * queue. The restore point's own state is kept beside the queue file, at queueFilename +
 * ".restore", and rollback and commit delete it when they finish. Each handler catches its own
 * exceptions and prints a message.
 */
using System;
using System.Linq;
using System.IO;
using FineCommander.Core.Configuration;
using FineCommander.Core.FileSystem;
using FineCommander.Core.FileSystem.VirtualOperations;

namespace FineCommander.Console
{
	/// <summary>
	/// Process exit codes; every failure path in this class returns ArgumentError (-1), whether it
	/// comes from bad arguments or from a failed operation.
	/// </summary>
	enum ResultCode
	{
		Ok = 0,
		ArgumentError = -1
	}
	
	public class Program
	{	
		/// <summary>
		/// For queue actions args[1] is the restore path and args[2] the queue file; rollback adds
		/// a 1-based operation number and execute adds a boolean in args[3].
		/// </summary>
		private static int Main(string[] args)
		{	
			if (args.Length == 0)
			{
				PrintProgramUsage();
				return (int)ResultCode.ArgumentError;
			}
			
			var action = args[0];
			
			// String switch matching is ordinal and case-sensitive, so "Commit" or "deletefile"
			// falls through to the default branch.
			switch (action)
			{
				case "create-restore-point":				
					if (args.Length < 3)
					{
						PrintProgramUsage();
						return (int)ResultCode.ArgumentError;
					}
				
					return CreateRestorePoint(args[1], args[2]);
				case "rollback":				
					int operationNumber;
					// A non-numeric operation number is reported as a usage error.
					if (args.Length < 4 || !int.TryParse(args[3], out operationNumber))
					{
						PrintProgramUsage();
						return (int)ResultCode.ArgumentError;
					}
				
					return Rollback(args[1], args[2], operationNumber);
				case "commit":				
					if (args.Length < 3)
					{
						PrintProgramUsage();
						return (int)ResultCode.ArgumentError;
					}
				
					return Commit(args[1], args[2]);
				case "execute":				
					if (args.Length < 4)
					{
						PrintProgramUsage();
						return (int)ResultCode.ArgumentError;
					}
				
					// Convert.ToBoolean accepts only "True" or "False", in any letter case; other
					// text throws FormatException, which this method does not catch.
					return Execute(args[1], args[2], Convert.ToBoolean(args[3]));
				case "DeleteFile":
				case "DeleteDirectory":
				case "CreateDirectory":
					// These operations take a single path, so "DeleteFile a.txt" (Length 2) is
					// enough.
					if (args.Length < 2)
					{
						PrintProgramUsage();
						return (int)ResultCode.ArgumentError;
					}
				
					return ExecuteOperation(args);
				case "CopyFile":
				case "MoveFile":
				case "CopyDirectory":
				case "MoveDirectory":
				case "RenameFile":
				case "RenameDirectory":
					// These operations need a source and a target path; an optional "/Y" in
					// args[3] is read later by ExecuteOperation.
					if (args.Length < 3)
					{
						PrintProgramUsage();
						return (int)ResultCode.ArgumentError;
					}
				
					return ExecuteOperation(args);
				// An unknown action prints the usage and returns ArgumentError below.
				default:				
					PrintProgramUsage();
					break;
			}
			
			
			return (int)ResultCode.ArgumentError;
		}
		
		private static void PrintProgramUsage()
		{		
			System.Console.WriteLine ("fcmd.exe <action> <arguments>");
		}
		
		
		/// <summary>
		/// Loads the queue, builds a restore point for it from the configuration Id and
		/// restorePath, and writes the restore point's data to queueFilename + ".restore".
		/// </summary>
		private static int CreateRestorePoint (string restorePath, string queueFilename)
		{
			try
			{
				var configuration = ConfigurationManager.Instance.LoadVirtualQueueConfiguration(queueFilename);
				
				// The queue must be loaded before the RestorePoint is constructed, because the
				// constructor is given VirtualOperationManager.Instance.Queue.
				VirtualOperationManager.Instance.LoadQueue(ConfigurationManager.Instance.LoadVirtualQueueConfiguration(queueFilename));
				
				var restorePoint = new RestorePoint (VirtualOperationManager.Instance.Queue, configuration.Id, restorePath);
				
				restorePoint.Create(true, queueFilename + ".restore");
				
				System.Console.WriteLine("Bod obnovy vytvořen");
				
				return (int)ResultCode.Ok;
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Nelze vytvořit bod obnovy ! {0}", ex.Message);
				return (int)ResultCode.ArgumentError;
			}
		}
		
		/// <summary>
		/// Reloads the queue and the saved restore point data, then rolls back against the
		/// operation chosen by number; afterwards the restore point is cleaned and its file
		/// deleted.
		/// </summary>
		private static int Rollback(string restorePath, string queueFilename, int operationNumber)
		{
			try
			{
				var configuration = ConfigurationManager.Instance.LoadVirtualQueueConfiguration(queueFilename);
				
				VirtualOperationManager.Instance.LoadQueue(ConfigurationManager.Instance.LoadVirtualQueueConfiguration(queueFilename));
				
				var restorePoint = new RestorePoint (VirtualOperationManager.Instance.Queue, configuration.Id, restorePath);
				
				restorePoint.LoadConfiguration(queueFilename + ".restore");
				
				// The number is 1-based: with 5 queued operations the valid range is 1-5, and 3
				// selects Items[2].
				if (operationNumber < 1 || operationNumber > VirtualOperationManager.Instance.Queue.Count)
				{
					System.Console.WriteLine("Chybné číslo rollback operace {0}, není z rozsahu {1}-{2}",  
					                         operationNumber, 1, VirtualOperationManager.Instance.Queue.Count);
					return (int)ResultCode.ArgumentError;
				}
				
				var operation = VirtualOperationManager.Instance.Queue.Items[operationNumber - 1];
				
				restorePoint.Rollback(operation);
				
				System.Console.WriteLine("Proveden rollback operací");
				
				// Clean runs before the file is deleted, so if Clean throws, the .restore file
				// stays and the catch reports the failure.
				restorePoint.Clean();
				
				File.Delete (queueFilename + ".restore");
				
				System.Console.WriteLine("Odstraněn bod obnovy");
				
				return (int)ResultCode.Ok;
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Nelze provést rollback ! {0}", ex.Message);
				return (int)ResultCode.ArgumentError;
			}
		}
		
		/// <summary>
		/// Discards a restore point without undoing anything: it loads the restore point through
		/// RestoreManager, cleans it and deletes its .restore file.
		/// </summary>
		private static int Commit(string restorePath, string queueFilename)
		{
			try
			{
				var restoreManager = new RestoreManager();
				
				var configuration = ConfigurationManager.Instance.LoadVirtualQueueConfiguration(queueFilename);
				
				VirtualOperationManager.Instance.LoadQueue(ConfigurationManager.Instance.LoadVirtualQueueConfiguration(queueFilename));
				
				var restorePoint = restoreManager.LoadRestorePoint(VirtualOperationManager.Instance.Queue, configuration.Id, restorePath, false);
				
				// LoadRestorePoint can return null, and that case is reported instead of calling
				// Clean on a null reference.
				if (restorePoint == null)
				{
					System.Console.WriteLine("Nepodařilo se načíst bod obnovy");
					return (int)ResultCode.ArgumentError;
				}
				
				restorePoint.Clean();
				
				File.Delete (queueFilename + ".restore");
				
				System.Console.WriteLine("Odstraněn bod obnovy");
				
				return (int)ResultCode.Ok;
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Nelze odstranit bod obnovy ! {0}", ex.Message);
				return (int)ResultCode.ArgumentError;
			}
		}
		
		/// <summary>
		/// Runs one line of a FineCommander script: the operation's name, its paths and /Y to
		/// overwrite, as GenerateBatchOutput(BatchOutput.FineCommander) writes them.
		/// </summary>
		private static int ExecuteOperation (string[] args)
		{
			try
			{
				var manager = VirtualOperationManager.Instance;
				// Overwrite is set only when args[3] is exactly "/Y"; "/y" or a missing fourth
				// argument leaves it false, and only file copy and move receive it.
				var overwrite = args.Length > 3 && args[3] == "/Y";
				VirtualOperation operation;
				
				switch (args[0])
				{
					case "CopyFile":
						operation = new CopyFileVirtualOperation(manager, new FCFileInfo(new FileInfo(args[1])), new FCFileInfo(new FileInfo(args[2])), overwrite);
						break;
					case "MoveFile":
						operation = new MoveFileVirtualOperation(manager, new FCFileInfo(new FileInfo(args[1])), new FCFileInfo(new FileInfo(args[2])), overwrite);
						break;
					case "CopyDirectory":
						operation = new CopyDirectoryVirtualOperation(manager, args[1], args[2]);
						break;
					case "MoveDirectory":
						operation = new MoveDirectoryVirtualOperation(manager, args[1], args[2]);
						break;
					case "RenameFile":
						operation = new RenameFileVirtualOperation(manager, args[1], args[2]);
						break;
					case "RenameDirectory":
						operation = new RenameDirectoryVirtualOperation(manager, args[1], args[2]);
						break;
					case "DeleteFile":
						operation = new DeleteFileVirtualOperation(manager, args[1]);
						break;
					case "DeleteDirectory":
						// Deletes with contents.
						operation = new DeleteDirectoryVirtualOperation(manager, args[1], true);
						break;
					case "CreateDirectory":
						operation = new CreateDirectoryVirtualOperation(manager, args[1]);
						break;
					default:
						// Main sends only the nine operation names handled above to this method.
						throw new ArgumentOutOfRangeException("args");
				}
				
				operation.Execute(new FileSystemOperation());
				
				return (int)ResultCode.Ok;
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Nelze provést operaci {0} ! {1}", args[0], ex.Message);
				return (int)ResultCode.ArgumentError;
			}
		}
		
		/// <summary>
		/// Runs the whole loaded queue in order, optionally protected by a restore point that is
		/// committed on success or rolled back on the first failure.
		/// </summary>
		private static int Execute (string restorePath, string queueFilename, bool useRestore)
		{
			// Loading the queue and creating the restore point happen before the try block, so
			// exceptions from these steps are not converted to ArgumentError here.
			var configuration = ConfigurationManager.Instance.LoadVirtualQueueConfiguration(queueFilename);
				
			VirtualOperationManager.Instance.LoadQueue(ConfigurationManager.Instance.LoadVirtualQueueConfiguration(queueFilename));
			
			RestorePoint restorePoint = null;
			string restorePointFilename = queueFilename + ".restore";
			
			if (useRestore)
			{
				restorePoint = new RestorePoint (VirtualOperationManager.Instance.Queue, configuration.Id, restorePath);
				
				restorePoint.Create(true, restorePointFilename);
				
				System.Console.WriteLine("Bod obnovy vytvořen");
			}
			
			VirtualOperation lastExecutedOperation = null;
			
			var queue = VirtualOperationManager.Instance.Queue;
			
			FileSystemOperation fileSystemOperation = new FileSystemOperation ();

			try
			{
				// An item is removed only after it executes without throwing. With a queue of A, B
				// and C where B throws, A is removed, B stays at the front, and
				// lastExecutedOperation is B.
				while (queue.Items.Count > 0)
				{
					var operation = queue.Items.First ();
					lastExecutedOperation = operation;

					operation.Execute (fileSystemOperation);
					
					queue.Items.Remove (operation);
				}
				
				if (useRestore && restorePoint != null)
				{
					// Commit is reached only after the queue is empty, meaning every operation
					// succeeded.
					restorePoint.Commit();
				}
			}
			catch(Exception ex)
			{
				// Rollback runs only when a restore point was created and at least one operation
				// was started; the failure is then reported with the ArgumentError code.
				if (useRestore && lastExecutedOperation != null && restorePoint != null)
				{
					// The operation passed here is the one that threw, because
					// lastExecutedOperation is set before Execute is called.
					restorePoint.Rollback (lastExecutedOperation);
				}
				System.Console.WriteLine("Nelze provést frontu operací ! {0}", ex.Message);
				return (int)ResultCode.ArgumentError;
			}
			
			return (int)ResultCode.Ok;
		}
	}
}
