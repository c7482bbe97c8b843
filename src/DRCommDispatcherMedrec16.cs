using System;
using System.IO;
using System.Net;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using System.Collections;
using System.Threading;
using System.Data;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Header of a MEDREC16 recording.
	/// </summary>
	internal class MEDREC16Header
	{
		protected int			analogChannelTriggering;
		protected int			digitalChannelTriggering;
		protected int			triggeringExternal;
		protected int			miscTriggering;
		protected int			taskSamples;
		protected int			triggeringPoint;
		protected int			recordingLength;
		protected int			extensionRecording;
		protected int			usedAnalogChannels; 
		protected TimeStamp		triggeringTime;

		/// <summary>
		/// -1 means "no external trigger" until Parse finds the external bit.
		/// </summary>
		public MEDREC16Header()
		{
			triggeringExternal = -1;
		}

		public bool ExtensionRecording
		{
			get
			{
				if (extensionRecording != 0) 
					return true;
				return false;
			}
		}

		public int RecordingLength
		{
			get
			{
				return recordingLength;
			}
		}

		public int TaskSamples
		{
			get
			{
				return taskSamples;
			}
		}

		public int UsedAnalogChannels
		{
			get
			{
				return usedAnalogChannels;
			}
		}

		public TimeStamp TriggeringTime
		{
			get
			{
                return triggeringTime;
			}
		}

		public int TriggeringPoint
		{
			get
			{
				return triggeringPoint;
			}
		}
	
		/// <summary>
		/// Returns the 1-based number of the lowest set trigger bit, for example 0x0004 gives 3.
		/// Only bits 0 to 14 are tested, and -1 means no bit was set.
		/// </summary>
		public int TriggeringChannelA
		{
			get
			{
				short mask = 1;

				for (int i=1; i<16; i++) 
				{
					if ((analogChannelTriggering & mask) != 0)
						return i;
					mask <<= 1;
				}
				
				return -1;
			}
		}

		public int TriggeringExternal
		{
			get
			{
				return triggeringExternal;
			}
			set
			{
				triggeringExternal = value; 
			}
		}

	
		/// <summary>
		/// Same rule as TriggeringChannelA, applied to the digital trigger mask.
		/// </summary>
		public int TriggeringChannelD
		{
			get
			{
				short mask = 1;

				for (int i=1; i<16; i++) 
				{
					if ((digitalChannelTriggering & mask) != 0)
						return i;
					mask <<= 1;
				}
				
				return -1;
			}
		}

		public void Parse(PCMFileDescription fd)
		{
			// The header is read field by field in a fixed order. Reserved fields are read only to
			// move past them. Every 16-bit value is stored big-endian and swapped with
			// NetworkToHostOrder; for example, bytes 0x01 0x02 become 258.
			BinaryReader br = new BinaryReader(new MemoryStream(fd.Bytes, 0, fd.Bytes.Length));

			br.ReadInt16();		//2Byte - Reserved
			analogChannelTriggering = IPAddress.NetworkToHostOrder(br.ReadInt16());
			br.ReadInt16();				//2Byte - Reserved
			digitalChannelTriggering = IPAddress.NetworkToHostOrder(br.ReadInt16());
			br.ReadInt16();                 //2Byte - Reserved
			br.ReadByte();            //1Byte - Not in use
			// Only the lowest bit marks an external trigger. TriggeringExternal is then 1;
			// otherwise it stays -1.
			miscTriggering = 0x01 & br.ReadByte(); //xxxxxxx1 = external trigging
			triggeringExternal = -1;

			if (miscTriggering != 0)
				TriggeringExternal=1;

			br.ReadInt16();                          //2Byte - Reserved
			taskSamples = IPAddress.NetworkToHostOrder(br.ReadInt16());			//2Byte - Samples per task
			br.ReadInt16();                          //2Byte - Reserved
			triggeringPoint= IPAddress.NetworkToHostOrder(br.ReadInt16());  //2Byte - Pretrigger length
			br.ReadInt16();									        //2Byte - Reserved
			recordingLength = IPAddress.NetworkToHostOrder(br.ReadInt16()); //2Byte - Length of total recording in line periods
			br.ReadInt16();                                          //2Byte - Reserved
			br.ReadByte(); extensionRecording = 0x01 & br.ReadByte();//1Byte - Not in use, 1Byte - Recording continues
			
			triggeringTime = new TimeStamp();
			// Each time byte is masked to the bits its range needs, so unused high bits cannot
			// give an out-of-range hour, minute, month or day.
			triggeringTime.Hour = br.ReadByte() & 0x1F;									  //1Byte - Triggering time (Hours 0..23)
			triggeringTime.Minutes  = br.ReadByte() & 0x3F;							  //1Byte - Triggering time (Minutes 0..59)
			// The 16-bit value holds seconds and milliseconds together. It is read as unsigned so
			// that values above 32767 stay positive. For example, 12345 gives 12.345 seconds.
			ushort ms = (ushort)IPAddress.NetworkToHostOrder( br.ReadInt16() ); //2Byte - Triggering time (msec), 
			triggeringTime.Seconds = ms / 1000m;
																						  //(includes seconds)

			br.ReadByte();                                  //1Byte - Reserved
			
			// The year byte counts from 2000 after masking to 7 bits. For example, 0x17 gives
			// 2023.
			triggeringTime.Year= 2000 + (br.ReadByte() & 0x7F);						  //1Byte - Triggering time (Year 00..99) starts 2000
			triggeringTime.Month = br.ReadByte() & 0x0F;							  //1Byte - Triggering time (Month 1..12)
			triggeringTime.Day = br.ReadByte() & 0x1F;								  //1Byte - Triggering time (Day 1..31)
			br.ReadInt16();													//2Byte - Reserved
			usedAnalogChannels = IPAddress.NetworkToHostOrder(br.ReadInt16()); //2Byte - Number of analog channels
		}
	}

	public class DRCommDispatcherMedrec16 : IPCMDRDispatcher
	{
		const string REF542_ID_STRING_SUB = "542";
		const string SPCD_ID_STRING_BEGINNING = "SPCD";
		const string SPCD3D55_ID_STRING_SUB = "3D55";
		const string SPCD3D53_ID_STRING_SUB = "3D53";

		const string SPCR_ID_STRING_BEGINNING = "SPCR";
		const string SPCR8C27_ID_STRING_SUB = "8C27";

		private string[] MEDREC16_ID_STRING_BEGINNING_ARRAY = {"REF", "REX"};
	
		private DRCommDispatcherBase						activeDRDispatcher = null;
		private DRState										state = null;
		private bool										endSessionCalled = true;
		private ManualResetEvent							readyEvent = null;
		private ParameterJobStatus							readyStatus = ParameterJobStatus.JobError;

		private const int									RETRY_COUNT = 1;
		private string										savePath = null;

		public event ExecuteManualTrigHandler				OnExecuteManualTrig;
		public event ClearLEDsHandler						onClearLEDs;
		public event DeleteRecordingHandler					onDeleteRecording;
		public event UploadIEDRecordingHandler				onUploadIEDRecording;

		private DRJobType									drJobType;

		/// <summary>
		/// The constructor for DRDispatcher.
		/// All the below mentioned housekeeping activities are done here.
		/// </summary>
		public DRCommDispatcherMedrec16()
		{			
			activeDRDispatcher = null;
			state = null;
			readyEvent = new ManualResetEvent(false);

			activeDRDispatcher = new DRDispatcherMEDREC16();
		}	
		
		/// <summary>
		/// Reacts to job status. On any non-successful status it ends the session at once. For a
		/// manual trigger this handler is the only completion path, because ExecuteManualTrig
		/// registers no ready handler.
		/// </summary>
		private void JobStatusHandler(DRJobStatus status)
		{
			lock(this)
			{
				if (status != DRJobStatus.SUCCESSFUL) 
				{
					if (state.CommunicationWrapper != null)
					{
						state.CommunicationWrapper.EndSession();
						endSessionCalled = true;
					}
					// A failed manual trigger is thrown to the caller of ExecuteManualTrig, on whose
					// thread it reports. The other jobs report from the wrapper's callbacks, where an
					// upload still unlocks the recording after a failed transfer.
					if (drJobType == DRJobType.ManualTrig)
						throw new PCMToolException(status.ToString()); 
				}

				// A manual trigger is reported as finished from the status callback, with the
				// session ended before the event is raised.
				if (drJobType == DRJobType.ManualTrig)
				{
					if (OnExecuteManualTrig != null)
					{
						state.CommunicationWrapper.EndSession();
						endSessionCalled = true;
						OnExecuteManualTrig(state.NavigatorStructureObject);	
					}
				}
			}
		}

		/// <summary>
		/// Completion callback for the jobs started below. drJobType, set just before each job
		/// starts, chooses the branch. Both callbacks lock this instance, so they never run at the
		/// same time as setupCommunication.
		/// </summary>
		private void JobReadyEventHandler(DRJobStatus status)
		{
			lock(this)
			{
				bool possiblyMore = false;
				int availableRecordings;
			
				if (drJobType == DRJobType.ClearLeds) 
				{
					if (onClearLEDs != null)
					{
						state.CommunicationWrapper.EndSession();
						endSessionCalled = true;
						onClearLEDs(state.NavigatorStructureObject);
					}
				}
				else if (drJobType == DRJobType.DeleteRecordings) 
				{
					if (onDeleteRecording != null)
					{
						state.CommunicationWrapper.EndSession();
						endSessionCalled = true;
						onDeleteRecording(state.NavigatorStructureObject);
					}
				}
				else if (drJobType == DRJobType.DeleteRecordingsNext)
				{
					// The "Next" delete repeats itself: after each job it counts the recordings
					// again and deletes again while any remain. The session is ended and
					// onDeleteRecording is raised only once the count reaches zero.
					if (onDeleteRecording != null)
					{
						possiblyMore = false;
						// This count reuses the session that is already open; no new BeginSession
						// is made here.
						availableRecordings = activeDRDispatcher.GetNumberOfRecordings(state, ref possiblyMore);
					
						if (availableRecordings>0)
						{
							activeDRDispatcher.DeleteRecordings(state);
						}
						else
						{
							state.CommunicationWrapper.EndSession();
							endSessionCalled = true;
							onDeleteRecording(state.NavigatorStructureObject);
						}
					}
				}
				else if (drJobType == DRJobType.UploadRecordings) 
				{
					if (onUploadIEDRecording != null)
					{
						state.CommunicationWrapper.EndSession();
						endSessionCalled = true;
						onUploadIEDRecording(state.NavigatorStructureObject, activeDRDispatcher.ActiveRecordID);
					}
				}
				else if (drJobType == DRJobType.UploadRecordingNext)
				{
					// This upload loop reports each recording through onUploadIEDRecording and
					// starts the next upload while the device still reports recordings. When the
					// count is zero it ends the session and reports once more.
					if (activeDRDispatcher != null)
					{
						possiblyMore = false;
						availableRecordings = activeDRDispatcher.GetNumberOfRecordings(state, ref possiblyMore);
				
						if (availableRecordings>0)
						{
							if (onUploadIEDRecording != null)
								onUploadIEDRecording(state.NavigatorStructureObject, activeDRDispatcher.ActiveRecordID);
							activeDRDispatcher.UploadIEDRecordings(state, SavePath);				// Continue with the next recording
						}
						else
						{
							state.CommunicationWrapper.EndSession();
							endSessionCalled = true;
							if (onUploadIEDRecording != null)
								onUploadIEDRecording(state.NavigatorStructureObject, activeDRDispatcher.ActiveRecordID);
						}
					}
				}
			}
		}

		private string SavePath
		{
			get
			{
				return savePath;
			}
			set
			{
				savePath = value;
			}
		}

		/// <summary>
		/// Walks up from the selected object to the first VCD ancestor. It stops with no result at
		/// the root object or when a parent is null. Any exception while walking counts as "not
		/// dial-up".
		/// </summary>
		private bool IsParentVLDialup(IPCMNavigatorStructureObject selectedNso)
		{
			IPCMNavigatorStructureObject		currentNso = selectedNso;

			try
			{
				while ( currentNso != null && currentNso.Dso.DataStructureObjectType != DataStructureObjectType.VCD )
				{
					currentNso = currentNso.GetParent();

					if ( currentNso != null && currentNso.Dso.DataStructureObjectType == DataStructureObjectType.RootObj )
					{
						currentNso = null;
						break;
					}
				}
			}
			catch
			{
				currentNso = null;
			}

			if ( currentNso != null && currentNso.Dso != null )
			{
				if ( currentNso.Dso.DataStructureObjectType == DataStructureObjectType.VCD &&
					currentNso.Dso.HasProperty( "ConnectionType" ) &&
					(Connection)currentNso.Dso.GetPropertyValue( "ConnectionType" ) == Connection.Dialup )
				{
					return true;
				}
			}
			return false;
		}

		private void setupCommunication(IPCMNavigatorStructureObject nso)
		{
			lock(this)
			{
				// The state and its wrapper are created once and kept, so the probe below runs
				// only on the first call or after a failed probe.
				if (state == null)
					state = new DRState();
				if (state.CommunicationWrapper == null)
				{
					state.CommunicationWrapper = new PCMCommunicationWrapper();
					
					//
					// We should be logged in to run this function..
					//
					IPCMUserManagement ums = (IPCMUserManagement)nso.Kernel.GetToolDescriptorInstance("UMS");	
					string userName = ums.GetUserName();
				
					// Get dialup information
					bool isParentVLDialup = false;
					try
					{
						isParentVLDialup = IsParentVLDialup( nso );
					}
					catch
					{
					}

					// When using a companion PC (USB) the retry has to succeed within a short time interval:
					// retry 5 times, pause 2000 msec
					state.CommunicationWrapper.RetryCount = 5;
					state.CommunicationWrapper.RetryDelay = 2000;

					// A dial-up parent gets more retries (9) and a longer delay (10000 ms) than
					// the default of 5 retries at 2000 ms. It also gets a longer probe wait below,
					// 90000 ms instead of 60000 ms.
					if( isParentVLDialup )
					{
						state.CommunicationWrapper.RetryCount = 9;
						state.CommunicationWrapper.RetryDelay = 10000;
					}

					state.CommunicationWrapper.BeginSession(nso, "127.0.0.1", "DRCommDispatcher", userName);

					PCMParameterDescription[] paramDesc = 
						new PCMParameterDescription[1];
					paramDesc[0] = new PCMParameterDescription("F");

					// The readiness callback must be attached before StartParameterReadJob,
					// otherwise the result could arrive with no handler to set readyEvent.
					state.CommunicationWrapper.PCMFileJobStatusEventHandler = null;
					state.CommunicationWrapper.PCMParameterJobReadyEventHandler = 
						new PCMParameterJobReadyEvent(parameterReady);

					//Workaround for connection problem(serial or PLC)
					Thread.Sleep(1000);

					int i;
					// The probe session reads parameter "F" and waits for parameterReady. With
					// RETRY_COUNT at 1 this is a single attempt. The loop index stays below
					// RETRY_COUNT only when a break happened, so i tells whether the probe
					// succeeded.
					for (i=0; i<RETRY_COUNT; i++)
					{
						// The event is reset before each job so that a Set left over from an
						// earlier probe cannot end the wait early.
						readyEvent.Reset();
						state.CommunicationWrapper.StartParameterReadJob(
							paramDesc, ParameterJobControl.Abort);

						bool waitResult = false;

						if( isParentVLDialup )
						{
							waitResult = readyEvent.WaitOne(90000, false);
						}
						else
						{
							waitResult = readyEvent.WaitOne(60000, false);
						}

						if( waitResult == true )
						{
							if( readyStatus == ParameterJobStatus.JobOK )
							{
								break;
							}
						}
					}
                    // The probe session is always ended here, whatever the outcome. Each public
                    // operation then opens its own session with BeginSession on the same wrapper.
                    state.CommunicationWrapper.EndSession();
					if (i >= RETRY_COUNT)
					{
						// Clearing the wrapper on failure makes the next call probe the device
						// again, instead of reusing a wrapper that never answered.
						state.CommunicationWrapper = null;
						throw new PCMToolException("Communication Error!");
					}
				}
				// endSessionCalled is false only while a job started by ExecuteManualTrig,
				// ClearLEDs, UploadIEDRecordings or DeleteRecordings is still running. A new
				// operation first closes that job's session so that two sessions are never left
				// open.
				if (endSessionCalled == false)
				{
					state.CommunicationWrapper.EndSession();
					endSessionCalled = true;
				}
			}
		}		
		
		/// <summary>
		/// This runs on the communication side. It stores the status before signalling, so the
		/// waiting thread reads the status of this job.
		/// </summary>
		private void parameterReady
			(ParameterJobStatus status, PCMParameterDescription[] data)
		{
			readyStatus = status;
			readyEvent.Set();
		}

		public void InitializeDRConn(IPCMNavigatorStructureObject nso)
		{

		}

		/// <summary>
		/// To check whether the number of recordings available
		/// </summary>
		/// <returns>True if numer of recordings is available for a particular object type; Otherwise false</returns>
		public bool IsNumberOfRecordingsAvailable( IPCMNavigatorStructureObject nsoSelectedObject )
		{
			bool isNumberOfRecordingsAvail = false;

			try 
			{
				if (activeDRDispatcher != null) 
				{
					// The availability checks pass null, so their answer does not depend on the
					// selected object.
					isNumberOfRecordingsAvail = activeDRDispatcher.IsNumberOfRecordingsAvailable(null);
				}
			}
			catch ( Exception ex )
			{
				throw new PCMToolException( ex );
			}
	
			return isNumberOfRecordingsAvail;
		}

		/// <summary>
		/// To query the number of recordings available in the IED.
		/// </summary>
		/// <param name="boolPossiblyMore">To see whether more records are available or not</param> 
		/// <returns>Number of Recordings</returns>
		public int GetNumberOfRecordings( IPCMNavigatorStructureObject nsoSelectedObject, ref bool boolPossiblyMore )
		{
			int numOfRecordings = -1;

			if (activeDRDispatcher != null) 
			{
				try
				{
					//
					// We should be logged in to run this function..
					//
					IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");	
					string userName = ums.GetUserName();
					setupCommunication(nsoSelectedObject);
					state.NavigatorStructureObject = nsoSelectedObject;
					// A session is opened for the query only and closed right after it. Any
					// failure, including a failed probe, reaches the caller as PCMToolException.
					state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
					numOfRecordings = activeDRDispatcher.GetNumberOfRecordings( state, ref boolPossiblyMore);
					state.CommunicationWrapper.EndSession();
				}
				catch ( Exception ex )
				{
					if (state != null && state.CommunicationWrapper != null)
						state.CommunicationWrapper.EndSession();
					throw new PCMToolException( ex );
				}

			}
			return numOfRecordings;
		}

		/// <summary>
		/// To query the data of the recordings available in the IED.
		/// </summary>
		/// <returns>Table of the available recordings</returns>
		public DataTable GetAvailableRecordingsData( IPCMNavigatorStructureObject nsoSelectedObject )
		{
			DataTable recordingsAvailable = null;

			if (activeDRDispatcher != null) 
			{
				try
				{
					//
					// We should be logged in to run this function..
					//
					IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");	
					string userName = ums.GetUserName();
					setupCommunication(nsoSelectedObject);
					state.NavigatorStructureObject = nsoSelectedObject;
					state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
					recordingsAvailable = activeDRDispatcher.GetAvailableRecordingsData( state );
					state.CommunicationWrapper.EndSession();
				}
				catch ( Exception ex )
				{
					if (state != null && state.CommunicationWrapper != null)
						state.CommunicationWrapper.EndSession();
					throw new PCMToolException( ex );
				}

			}
			return recordingsAvailable;
		}
			

		/// <summary>
		/// To check whether the Execute Manual Trig operation is available or not
		/// </summary>
		/// <returns>true if availabe; Otherwise false</returns>
		public bool IsExecuteManualTrigPossible( IPCMNavigatorStructureObject nsoSelectedObject )
		{
			bool isExecuteManualTrigPossible = false;

			try 
			{
				if (activeDRDispatcher != null) 
				{
					isExecuteManualTrigPossible = activeDRDispatcher.IsExecuteManualTrigPossible(null);
				}
			}
			catch ( Exception ex )
			{
				throw new PCMToolException( ex );
			}
	
			return isExecuteManualTrigPossible;
		}


		/// <summary>
		/// Executing the operation if ExecuteManualTrig
		/// </summary>
		/// <returns>void</returns>
		public void ExecuteManualTrig( IPCMNavigatorStructureObject nsoSelectedObject )
		{
			if (activeDRDispatcher != null) 
			{
				try
				{
					//
					// We should be logged in to run this function..
					//
					IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");	
					string userName = ums.GetUserName();
					setupCommunication(nsoSelectedObject);
					state.NavigatorStructureObject = nsoSelectedObject;					
					state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
					// Only the status handler is attached here, so completion of a manual trigger
					// is seen only through JobStatusHandler.
					activeDRDispatcher.PCMDRJobStatusEventHandler = new PCMDRJobStatusEvent(this.JobStatusHandler);
					// The flag is cleared before the job starts, so a callback that ends the
					// session can set it back to true.
					endSessionCalled = false;
					drJobType = DRJobType.ManualTrig;
					activeDRDispatcher.ExecuteManualTrig(state);
				}
				catch ( Exception ex )
				{
					throw new PCMToolException( ex );
				}
			}	
		}


		/// <summary>
		/// To check whether the ClearLEDs operation is available or not
		/// </summary>
		/// <returns>true if availabe; Otherwise false</returns>
		public bool IsClearLEDsPossible(IPCMNavigatorStructureObject nsoSelectedObject)
		{
			bool isClearLEDsPossible = false;

			try 
			{
				if (activeDRDispatcher != null) 
				{
					isClearLEDsPossible = activeDRDispatcher.IsClearLEDsPossible(null);
				}
			}
			catch ( Exception ex )
			{
				throw new PCMToolException( ex );
			}
	
			return isClearLEDsPossible;
		}


		/// <summary>
		/// Executing the operation if ClearLEDS
		/// </summary>
		/// <returns>void</returns>
		public void ClearLEDs( IPCMNavigatorStructureObject nsoSelectedObject )
		{
			if (activeDRDispatcher != null) 
			{
				try
				{
					//
					// We should be logged in to run this function..
					//
					IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");	
					string userName = ums.GetUserName();
					setupCommunication(nsoSelectedObject);
					state.NavigatorStructureObject = nsoSelectedObject;
					state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
					activeDRDispatcher.PCMDRJobReadyEventHandler   = new PCMDRJobReadyEvent(this.JobReadyEventHandler);	
					activeDRDispatcher.PCMDRJobStatusEventHandler  = new PCMDRJobStatusEvent(this.JobStatusHandler);
					endSessionCalled = false;
					drJobType = DRJobType.ClearLeds;
					activeDRDispatcher.ClearLEDs(state);
                
				}
				catch ( Exception ex )
				{
					throw new PCMToolException( ex );
				}
			}
		}

		public bool IsUploadIEDRecordingSubsetPossible( IPCMNavigatorStructureObject nsoSelectedObject )
		{
			bool isUploadPossible = false;

			if (activeDRDispatcher != null) 
			{
				try	  
				{
					isUploadPossible = activeDRDispatcher.IsUploadIEDRecordingSubsetPossible(null);
				}
				catch ( Exception ex )
				{
					throw new PCMToolException( ex );
				}
			}
	
			return isUploadPossible;
		}

		/// <summary>
		/// To Upload ALL the recordings availble and save to specified path
		/// </summary>
		/// <param name="strSavePath">The path to save the recordings</param> 
		/// <returns>void</returns>
		public void UploadIEDRecordings(IPCMNavigatorStructureObject nsoSelectedObject, string strSavePath)
		{
			if (activeDRDispatcher != null)
			{
				try
				{
					activeDRDispatcher.RecordingPath = "";
					activeDRDispatcher.RecordingName = "";

					// A directory path leaves RecordingName empty. A file path is split into
					// directory and file name. A null or empty path leaves both empty.
					// File.GetAttributes throws if the path does not exist, and that exception is
					// wrapped below.
					if ( strSavePath != null && !strSavePath.Equals( "" ) )
					{
						FileAttributes attrs = File.GetAttributes( strSavePath );

						if ( ( attrs & FileAttributes.Directory ) == FileAttributes.Directory )
						{
							activeDRDispatcher.RecordingPath = strSavePath;
							activeDRDispatcher.RecordingName = "";
						}
						else
						{
							activeDRDispatcher.RecordingPath = Path.GetDirectoryName( strSavePath );
							activeDRDispatcher.RecordingName = Path.GetFileName( strSavePath );
						}
					}

					//
					// We should be logged in to run this function..
					//
					IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");	
					string userName = ums.GetUserName();
					setupCommunication(nsoSelectedObject);
					state.NavigatorStructureObject = nsoSelectedObject;
					state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
					activeDRDispatcher.PCMDRJobReadyEventHandler   = new PCMDRJobReadyEvent(this.JobReadyEventHandler);	
					activeDRDispatcher.PCMDRJobStatusEventHandler  = new PCMDRJobStatusEvent(this.JobStatusHandler);
					endSessionCalled = false;
					SavePath = strSavePath;
					// The parameterless upload uses the "Next" job type so that
					// JobReadyEventHandler keeps uploading until no recordings are left. The
					// overload that takes IDs uses the single-shot type.
					drJobType = DRJobType.UploadRecordingNext;
					activeDRDispatcher.UploadIEDRecordings(state, SavePath);
				} 
				catch ( Exception ex )
				{
					throw new PCMToolException( ex );
				}
			}
		}

		/// <summary>
		/// To Upload the recordings with specified Ids and save to specified path
		/// </summary>
		/// <param name="alRecordingIds">All the recordings to be uploaded</param>
		/// <param name="strSavePath">The path to save the recordings</param> 
		/// <returns>void</returns>
		public void UploadIEDRecordings(IPCMNavigatorStructureObject nsoSelectedObject, ArrayList alRecordingIds, string strSavePath)
		{
			if (activeDRDispatcher != null)
			{
				try
				{
					activeDRDispatcher.RecordingPath = "";
					activeDRDispatcher.RecordingName = "";

					if ( strSavePath != null && !strSavePath.Equals( "" ) )
					{
						FileAttributes attrs = File.GetAttributes( strSavePath );

						if ( ( attrs & FileAttributes.Directory ) == FileAttributes.Directory )
						{
							activeDRDispatcher.RecordingPath = strSavePath;
							activeDRDispatcher.RecordingName = "";
						}
						else
						{
							activeDRDispatcher.RecordingPath = Path.GetDirectoryName( strSavePath );
							activeDRDispatcher.RecordingName = Path.GetFileName( strSavePath );
						}
					}

					//
					// We should be logged in to run this function..
					//
					IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");	
					string userName = ums.GetUserName();
					setupCommunication(nsoSelectedObject);
					state.NavigatorStructureObject = nsoSelectedObject;
					state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
					activeDRDispatcher.PCMDRJobReadyEventHandler   = new PCMDRJobReadyEvent(this.JobReadyEventHandler);	
					activeDRDispatcher.PCMDRJobStatusEventHandler  = new PCMDRJobStatusEvent(this.JobStatusHandler);
					endSessionCalled = false;
					SavePath = strSavePath;
					drJobType = DRJobType.UploadRecordings;
					activeDRDispatcher.UploadIEDRecordings(state, alRecordingIds, SavePath);
				} 
				catch ( Exception ex )
				{
					throw new PCMToolException( ex );
				}
			}
		}

		public bool IsDeleteRecordingSubsetPossible( IPCMNavigatorStructureObject nsoSelectedObject )
		{	
			bool isDeletePossible = false;

			if (activeDRDispatcher != null) 
			{
				try	  
				{
					isDeletePossible = activeDRDispatcher.IsDeleteRecordingSubsetPossible(null);
				}
				catch ( Exception ex )
				{
					throw new PCMToolException( ex );
				}
			}
	
			return isDeletePossible;
		}

		public void DeleteRecordings(IPCMNavigatorStructureObject nsoSelectedObject)
		{
			if (activeDRDispatcher != null)
			{
				try
				{
					//
					// We should be logged in to run this function..
					//
					IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");	
					string userName = ums.GetUserName();
					setupCommunication(nsoSelectedObject);
					state.NavigatorStructureObject = nsoSelectedObject;
					state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
					activeDRDispatcher.PCMDRJobReadyEventHandler   = new PCMDRJobReadyEvent(this.JobReadyEventHandler);	
					activeDRDispatcher.PCMDRJobStatusEventHandler  = new PCMDRJobStatusEvent(this.JobStatusHandler);
					endSessionCalled = false;
					// The parameterless delete repeats until the device reports no recordings. The
					// overload that takes IDs completes after one job.
					drJobType = DRJobType.DeleteRecordingsNext;
					activeDRDispatcher.DeleteRecordings(state);
				} 
				catch ( Exception ex )
				{
					throw new PCMToolException( ex );
				}
			}
		}

		/// <summary>
		/// To Delete recordings with specified Ids
		/// </summary>
		/// <param name="alRecordingIds">All the recordings to be deleted</param>
		/// <returns>void</returns>
		public void DeleteRecordings(IPCMNavigatorStructureObject nsoSelectedObject, ArrayList alRecordingIds)
		{
			if (activeDRDispatcher != null)
			{
				try
				{
					//
					// We should be logged in to run this function..
					//
					IPCMUserManagement ums = (IPCMUserManagement)nsoSelectedObject.Kernel.GetToolDescriptorInstance("UMS");	
					string userName = ums.GetUserName();
					setupCommunication(nsoSelectedObject);
					state.NavigatorStructureObject = nsoSelectedObject;
					state.CommunicationWrapper.BeginSession(nsoSelectedObject, "127.0.0.1", "DRCommDispatcher", userName);
					activeDRDispatcher.PCMDRJobReadyEventHandler   = new PCMDRJobReadyEvent(this.JobReadyEventHandler);	
					activeDRDispatcher.PCMDRJobStatusEventHandler  = new PCMDRJobStatusEvent(this.JobStatusHandler);
					endSessionCalled = false;
					drJobType = DRJobType.DeleteRecordings;
					activeDRDispatcher.DeleteRecordings(state, alRecordingIds);
				} 
				catch ( Exception ex )
				{
					throw new PCMToolException( ex );
				}
			}
		}

		/// <summary>
		/// To query the Existence of mapfile
		/// </summary>
		/// <returns>True if a mapfile is available; Otherwise false</returns>
		public bool IsMapFileAvailable(IPCMNavigatorStructureObject nsoSelectedObject)
		{
			bool isMapFileAvailable = false;

			if (activeDRDispatcher != null) 
			{
				try
				{
					isMapFileAvailable = activeDRDispatcher.IsMapFileAvailable(null);
				}
				catch ( Exception ex )
				{
					throw new PCMToolException( ex );
				}
			}
	
			return isMapFileAvailable;
		}

		/// <summary>
		/// To query the Mapfile present in any IEDs as an xml string 
		/// </summary>
		/// <returns>If availabe the xml string of the value; Otherwise null</returns>
		public string GetMapFile(IPCMNavigatorStructureObject nsoSelectedObject)
		{
			return null;
		}
       
	}
}
