/*
 * Runs one disturbance-recorder job from the command line against a relay whose folder is given as
 * the first argument. Main builds a Project > Station > Relay navigator tree on a new kernel,
 * creates the MEDREC16 connector and subscribes its four events before Run dispatches on the job
 * name. Only the upload job waits on the connector's events: RecordingUploaded releases the shared
 * semaphore once per uploaded recording, and Run takes it once per expected recording. The exit
 * code is 0 on success, 1 on an exception or upload timeout, and 2 on bad usage or an unknown job.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Threading;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.DRCON;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;

namespace Medrec16Host
{
	/// <summary>
	/// The host's part: builds the object tree of a relay whose folder it is given, creates the
	/// connector and runs one job on it.
	/// </summary>
	public class Program
	{
		/// <summary>
		/// Milliseconds allowed for each single upload event; the timeout message divides it by
		/// 1000, so it prints "60 s".
		/// </summary>
		private const	int			UPLOAD_WAIT		= 60000;

		/// <summary>
		/// Starts at 0 and counts upload events, so an event raised before Run begins waiting is
		/// not lost; a release past the maximum of 1000 throws.
		/// </summary>
		private static	Semaphore	uploaded		= new Semaphore(0, 1000);

		/// <summary>
		/// RELAY-FOLDER caps|count|list|trigger|clearleds|delete [1]|upload DIR [1]
		/// </summary>
		public static int Main(string[] args)
		{
			// The job name is required, and upload also needs its target folder.
			if (args.Length < 2 || (args[1] == "upload" && args.Length < 3))
			{
				Console.WriteLine("usage: RELAY-FOLDER caps|count|list|trigger|clearleds|delete [1]|upload DIR [1]");
				return 2;
			}

			Kernel						kernel		= new Kernel();
			DataStructureObject			relay		= new DataStructureObject((DataStructureObjectType)210);
			kernel.AddToolDescriptorInstance("UMS", new UserManagement(Environment.UserName));
			// Stores the absolute path, so a relative folder argument is resolved against the
			// current directory here.
			relay.SetPropertyValue(PCMCommunicationWrapper.RELAY_FOLDER_PROPERTY, Path.GetFullPath(args[0]));
			NavigatorStructureObject	project		= new NavigatorStructureObject("Project", new DataStructureObject(DataStructureObjectType.Project), kernel, null);
			NavigatorStructureObject	station		= new NavigatorStructureObject("Station", new DataStructureObject(DataStructureObjectType.Station), kernel, project);
			NavigatorStructureObject	ied			= new NavigatorStructureObject("Relay", relay, kernel, station);

			IPCMDRDispatcher			connector	= new DRCommDispatcherMedrec16();
			// The handlers are attached before Run so that events raised while a job runs reach
			// them.
			connector.OnExecuteManualTrig	+= new ExecuteManualTrigHandler(ManualTrigDone);
			connector.onClearLEDs			+= new ClearLEDsHandler(LEDsCleared);
			connector.onDeleteRecording		+= new DeleteRecordingHandler(RecordingsDeleted);
			connector.onUploadIEDRecording	+= new UploadIEDRecordingHandler(RecordingUploaded);

			try
			{
				// Any exception a job throws becomes exit code 1 with its message.
				return Run(connector, ied, args);
			}
			catch (Exception e)
			{
				Console.WriteLine("failed: " + e.Message);
				return 1;
			}
		}

		private static int Run(IPCMDRDispatcher connector, IPCMNavigatorStructureObject ied, string[] args)
		{
			bool		more	= false;
			// The recording id list holding only 1, used by delete and upload when their optional
			// argument is present, whatever its value.
			ArrayList	first	= new ArrayList(new int[] { 1 });

			switch (args[1])
			{
				case "caps":
					Console.WriteLine("number of recordings available: " + connector.IsNumberOfRecordingsAvailable(ied));
					Console.WriteLine("manual trigger possible: " + connector.IsExecuteManualTrigPossible(ied));
					Console.WriteLine("clear LEDs possible: " + connector.IsClearLEDsPossible(ied));
					Console.WriteLine("upload of chosen recordings possible: " + connector.IsUploadIEDRecordingSubsetPossible(ied));
					Console.WriteLine("delete of chosen recordings possible: " + connector.IsDeleteRecordingSubsetPossible(ied));
					// Prints only whether a map file came back, not its content.
					Console.WriteLine("map file available: " + connector.IsMapFileAvailable(ied) + ", map file: " + (connector.GetMapFile(ied) == null ? "none" : "some"));
					return 0;
				case "count":
					Console.WriteLine("recordings: " + connector.GetNumberOfRecordings(ied, ref more));
					return 0;
				case "list":
					DataTable	table	= connector.GetAvailableRecordingsData(ied);
					Console.WriteLine("rows: " + table.Rows.Count);
					// Prints one line per column of each row; an empty table prints only "rows:
					// 0".
					foreach (DataRow row in table.Rows)
						foreach (DataColumn column in table.Columns)
							Console.WriteLine("  " + column.Caption + ": " + row[column]);
					return 0;
				case "trigger":
					connector.ExecuteManualTrig(ied);
					return 0;
				case "clearleds":
					connector.ClearLEDs(ied);
					return 0;
				case "delete":
					// Any third argument, for example "delete x", deletes recording 1 only.
					if (args.Length > 2)
						connector.DeleteRecordings(ied, first);
					else
						connector.DeleteRecordings(ied);
					return 0;
				case "upload":
					// Taken before the upload starts, so the final listing shows only files
					// written since.
					DateTime	start	= DateTime.Now;
					// Example: "upload out" with 3 stored recordings waits for 3 events, "upload
					// out 1" waits for 1, and a count of 0 skips the wait.
					int			events	= args.Length > 3 ? 1 : connector.GetNumberOfRecordings(ied, ref more);
					if (args.Length > 3)
						connector.UploadIEDRecordings(ied, first, args[2]);
					else
						connector.UploadIEDRecordings(ied, args[2]);
					for (int i = 0; i < events; i++)
					{
						// Each event gets its own 60 s, so the whole wait can last events times 60
						// s.
						if (!uploaded.WaitOne(UPLOAD_WAIT))
						{
							Console.WriteLine("no upload event came within " + UPLOAD_WAIT / 1000 + " s");
							return 1;
						}
					}
					// Sorted by path, listing only files whose last write is at or after the
					// start.
					string[]	files	= Directory.GetFiles(args[2]);
					Array.Sort(files);
					foreach (string file in files)
						if (File.GetLastWriteTime(file) >= start)
							Console.WriteLine("written: " + file);
					return 0;
			}
			Console.WriteLine("unknown job: " + args[1]);
			return 2;
		}

		private static void ManualTrigDone(IPCMNavigatorStructureObject nso)
		{
			Console.WriteLine("event: manual trigger done on " + nso.Caption);
		}

		private static void LEDsCleared(IPCMNavigatorStructureObject nso)
		{
			Console.WriteLine("event: LEDs cleared on " + nso.Caption);
		}

		private static void RecordingsDeleted(IPCMNavigatorStructureObject nso)
		{
			Console.WriteLine("event: recordings deleted on " + nso.Caption);
		}

		private static void RecordingUploaded(IPCMNavigatorStructureObject nso, string recordId)
		{
			Console.WriteLine("event: recording " + recordId + " uploaded from " + nso.Caption);
			// Each release lets one pending wait in Run continue.
			uploaded.Release();
		}
	}
}
