using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using DRAVEVIO.PCM.Common.IO;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Base of a disturbance-recorder dispatcher: the jobs a recorder type carries out, and what
	/// they share: the wrapper, the last parameter job's result, the recording being uploaded and
	/// the events that report a job to the connector.
	/// </summary>
	public abstract class DRCommDispatcherBase
	{
		protected	PCMCommunicationWrapper		cw						= null;
		protected	DRState						state					= null;
		protected	ManualResetEvent			singleShotEvent			= new ManualResetEvent(false);
		protected	ParameterJobStatus			jobStatus				= ParameterJobStatus.Error;
		protected	PCMParameterDescription[]	jobDesc					= null;
		protected	COMTRADEData				comtrade				= null;
		private		string						activeRecordID			= "";
		private		string						recordingPath			= "";
		private		string						recordingName			= "";
		private		PCMDRJobReadyEvent			jobReadyEventHandler	= null;
		private		PCMDRJobStatusEvent			jobStatusEventHandler	= null;

		/// <summary>
		/// The state of the job running.
		/// </summary>
		public DRState State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}

		/// <summary>
		/// The identity of the recording being uploaded.
		/// </summary>
		public string ActiveRecordID
		{
			get
			{
				return activeRecordID;
			}
			set
			{
				activeRecordID = value;
			}
		}

		/// <summary>
		/// The folder the uploaded recordings are written into.
		/// </summary>
		public string RecordingPath
		{
			get
			{
				return recordingPath;
			}
			set
			{
				recordingPath = value;
			}
		}

		/// <summary>
		/// The name of the uploaded recording's files; empty names them by the trigger time.
		/// </summary>
		public string RecordingName
		{
			get
			{
				return recordingName;
			}
			set
			{
				recordingName = value;
			}
		}

		/// <summary>
		/// Called when a job is done.
		/// </summary>
		public PCMDRJobReadyEvent PCMDRJobReadyEventHandler
		{
			get
			{
				return jobReadyEventHandler;
			}
			set
			{
				jobReadyEventHandler = value;
			}
		}

		/// <summary>
		/// Called with the status of a job.
		/// </summary>
		public PCMDRJobStatusEvent PCMDRJobStatusEventHandler
		{
			get
			{
				return jobStatusEventHandler;
			}
			set
			{
				jobStatusEventHandler = value;
			}
		}

		/// <summary>
		/// True if the number of recordings can be read.
		/// </summary>
		public abstract bool IsNumberOfRecordingsAvailable(DRState state);

		/// <summary>
		/// The number of stored recordings.
		/// </summary>
		public abstract int GetNumberOfRecordings(DRState state, ref bool boolPossiblyMore);

		/// <summary>
		/// A table of the stored recordings.
		/// </summary>
		public abstract DataTable GetAvailableRecordingsData(DRState state);

		/// <summary>
		/// True if a manual trigger can be sent.
		/// </summary>
		public abstract bool IsExecuteManualTrigPossible(DRState state);

		/// <summary>
		/// Sends a manual trigger.
		/// </summary>
		public abstract void ExecuteManualTrig(DRState state);

		/// <summary>
		/// True if the LEDs can be cleared.
		/// </summary>
		public abstract bool IsClearLEDsPossible(DRState state);

		/// <summary>
		/// Clears the LEDs.
		/// </summary>
		public abstract void ClearLEDs(DRState state);

		/// <summary>
		/// True if chosen recordings can be uploaded.
		/// </summary>
		public abstract bool IsUploadIEDRecordingSubsetPossible(DRState state);

		/// <summary>
		/// Uploads the recordings to the path.
		/// </summary>
		public abstract void UploadIEDRecordings(DRState state, string strSavePath);

		/// <summary>
		/// Uploads the listed recordings to the path.
		/// </summary>
		public abstract void UploadIEDRecordings(DRState state, ArrayList alRecordingIds, string strSavePath);

		/// <summary>
		/// True if chosen recordings can be deleted.
		/// </summary>
		public abstract bool IsDeleteRecordingSubsetPossible(DRState state);

		/// <summary>
		/// Deletes all recordings.
		/// </summary>
		public abstract void DeleteRecordings(DRState state);

		/// <summary>
		/// Deletes the listed recordings.
		/// </summary>
		public abstract void DeleteRecordings(DRState state, ArrayList alRecordingIds);

		/// <summary>
		/// Deletes the listed recordings in the session already open.
		/// </summary>
		public abstract void DeleteRecordings(ArrayList idList);

		/// <summary>
		/// True if the recorder keeps a map file.
		/// </summary>
		public abstract bool IsMapFileAvailable(DRState state);

		/// <summary>
		/// The map file as an XML string, or null.
		/// </summary>
		public abstract string GetMapFile(DRState state);

		/// <summary>
		/// Ready handler of a parameter job: keeps its status and data, then wakes the job's
		/// caller.
		/// </summary>
		protected void readReady(ParameterJobStatus status, PCMParameterDescription[] data)
		{
			jobStatus	= status;
			jobDesc		= data;
			singleShotEvent.Set();
		}

		/// <summary>
		/// Status handler of a parameter job: only a failed job wakes the caller, with its status.
		/// </summary>
		protected void readStatusReady(ParameterJobStatus status, PCMParameterDescription[] data, int index, int total)
		{
			if (status == ParameterJobStatus.Failed)
			{
				jobStatus	= status;
				singleShotEvent.Set();
			}
		}

		/// <summary>
		/// Reports a job's status to the connector.
		/// </summary>
		protected void sendStatus(DRJobStatus status)
		{
			if (jobStatusEventHandler != null)
				jobStatusEventHandler(status);
		}

		/// <summary>
		/// Reports a finished job to the connector.
		/// </summary>
		protected void sendReadyEvent(DRJobStatus status)
		{
			if (jobReadyEventHandler != null)
				jobReadyEventHandler(status);
		}

		/// <summary>
		/// Writes the uploaded recording as COMTRADE files into RecordingPath, named
		/// RecordingName or else by the trigger time, then reports the job done.
		/// </summary>
		protected void sendData(DRJobStatus status)
		{
			string		name	= Path.GetFileNameWithoutExtension(recordingName);
			TimeStamp	t		= comtrade.TriggerPointTimeStamp;

			if (name.Length == 0)
				name = String.Format(CultureInfo.InvariantCulture, "{0:0000}{1:00}{2:00}_{3:00}{4:00}{5:00}_{6:000}", t.Year, t.Month, t.Day, t.Hour, t.Minutes, (int)t.Seconds, (int)(t.Seconds * 1000) % 1000);
			comtrade.Write(recordingPath, name);
			sendReadyEvent(status);
		}

		/// <summary>
		/// Adds one sample to each digital channel: channel n takes bit n-1 of the word.
		/// </summary>
		protected void decodeDigitalSample(short word)
		{
			for (int k = 0; k < comtrade.DigitalChannelCount; k++)
				comtrade.AddDigitalSample(k, (word >> k) & 1);
		}
	}
}
