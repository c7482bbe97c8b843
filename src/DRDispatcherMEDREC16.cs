/*
 * Drives a disturbance recorder through the communication wrapper. Most operations set retry
 * values, register callbacks, start a parameter or file job, then block on a ManualResetEvent
 * until a callback signals or a timeout ends the wait, throwing PCMToolException or reporting
 * Error on failure. Upload runs as a chain: readParameters fills the shared parameterTable,
 * readTransferDataValidParameter and readDataValidity poll and set a validity flag,
 * headerTransferReady parses the header and requests the data file, and dataTransferReady decodes
 * samples before unLockData restarts the session and polls again. The dataFileTransferred flag
 * tells the first pass through this chain from the later one.
 */
namespace DRAVEVIO.PCM.DRCON {
	using System;
	using System.IO;
	using System.Threading;
	using System.Collections;
	using System.Net;
	using System.Data;
	using System.Reflection;

	using DRAVEVIO.PCM.Data.DataObjectLayer;
	using DRAVEVIO.PCM.Data.DataObjectLayer.Interface;
	using DRAVEVIO.PCM.Data.EnumTypes;
	using DRAVEVIO.PCM.ProjectDataServer;
	using DRAVEVIO.PCM.ProjectDataServer.Interface;
	using DRAVEVIO.PCM.Navigator.Services.DataAccess;
	using DRAVEVIO.PCM.Navigator;
	using DRAVEVIO.PCM.Communication;
	using DRAVEVIO.PCM.PCMInterfaces;
	using DRAVEVIO.PCM.PCMInterfaces.Communication;
	using DRAVEVIO.PCM.PCMInterfaces.Navigator;
	using DRAVEVIO.PCM.Common.IO;
	using DRAVEVIO.PCM.Utility.Logger;
	using DRAVEVIO.PCM.Utility.Objects;
	using DRAVEVIO.PCM.Utility.Exceptions;
	
	/// <summary>
	/// One instance keeps the state of a query or upload between calls. The blocking methods and
	/// the callbacks the wrapper invokes share parameterTable, the events and the status fields, so
	/// these operations rely on one job at a time per instance.
	/// </summary>
	internal class DRDispatcherMEDREC16 : DRCommDispatcherBase
	{
		/// <summary>
		/// decodeData multiplies decoded samples by this value and defineChannels divides channel
		/// multipliers by it, so the two scalings cancel when a sample is multiplied by its channel
		/// multiplier.
		/// </summary>
		public	    const	int		SCALING_FACTOR			= 1000;

		/// <summary>
		/// The enum is cast to int and compared with this value. IsParentVLDialup stops its walk up
		/// the tree at nodes of this type.
		/// </summary>
		private	    const	int		BayLevelIEDType			= 210;

		/// <summary>
		/// GetNumberOfRecordings subtracts one from the count when parameter 225V3 reads this
		/// value.
		/// </summary>
		private	    static  int		OVERWRITE_OPERATION_MODE	= 2;

		/// <summary>
		/// Maps parameter name to value string. defineParameters fills it from every successful
		/// read job and nothing here clears it, so a value read in an earlier step can still be
		/// read by later steps such as defineChannels and headerTransferReady.
		/// </summary>
		protected			Hashtable				parameterTable;
		/// <summary>
		/// Upload resets it to false and dataTransferReady sets it to true.
		/// readTransferDataValidParameter, readDataValidity and headerTransferReady branch on it to
		/// tell the first header and data transfer from the later validity checks.
		/// </summary>
		protected			bool					dataFileTransferred;
		/// <summary>
		/// Bit mask read from 225M14 in readParameters. Bit k selects digital channel k, whose ID
		/// defineChannels reads from parameter 225M(40+k).
		/// </summary>
		protected			int						usedDigitalChannels;
		/// <summary>
		/// Filled by Parse from header file 26 in GetAvailableRecordingsData and
		/// headerTransferReady. Its RecordingLength, TaskSamples, trigger point and trigger fields
		/// drive the timing, buffer size and decoding.
		/// </summary>
		protected			MEDREC16Header			header;
		/// <summary>
		/// defineParameters sets it when a read job finishes, whether the job succeeded or not, so
		/// waiters must check parameterJobStatus afterwards.
		/// </summary>
		protected			ManualResetEvent		readEvent;
		/// <summary>
		/// Only parameterTransferReady sets it, and only unLockData registers that handler for its
		/// write job.
		/// </summary>
		protected			ManualResetEvent		writeEvent;
		/// <summary>
		/// Holds the last status stored by defineParameters or parameterTransferReady. Code reads
		/// it only after waiting on the matching event.
		/// </summary>
		protected			ParameterJobStatus		parameterJobStatus;
		/// <summary>
		/// Volatile because a wrapper callback writes it while another thread, blocked on
		/// fileEvent, reads it.
		/// </summary>
		protected volatile	FileJobStatus			fileJobStatus;
		/// <summary>
		/// headerTransferReadySignal sets it to the received header file.
		/// GetAvailableRecordingsData parses this field, not its own local of the same name.
		/// </summary>
		protected			PCMFileDescription		headerFile			= null;
		/// <summary>
		/// The header callbacks of GetAvailableRecordingsData set it, either on an OK ready call or
		/// on an Error status.
		/// </summary>
		protected			ManualResetEvent		fileEvent			= null;


		/// <summary>
		/// Constructor
		/// </summary>
		public DRDispatcherMEDREC16()
		{
			parameterTable	= new Hashtable();
			header	 		= new MEDREC16Header();
			// All three events start non-signalled. Methods reset them again before starting a
			// job, so an old signal is not taken for the new result.
			readEvent		= new ManualResetEvent(false);
			writeEvent		= new ManualResetEvent(false);
			fileEvent		= new ManualResetEvent(false);
		}

		/// <summary>
		/// Walks up from the selected node until it reaches a project node, a node of
		/// BayLevelIEDType or the root. Returns true only when the walk ends on a bay-level node
		/// whose ConnectionType property equals Connection.VLDialUp. Any exception during the walk,
		/// for example from a node whose Dso is null, gives false. Callers use the result to
		/// lengthen retries and waits.
		/// </summary>
		private bool IsParentVLDialup(IPCMNavigatorStructureObject selectedNso)
		{
			IPCMNavigatorStructureObject	n = selectedNso;
			
			try 
			{
				while(n != null && n.Dso.DataStructureObjectType != DataStructureObjectType.Project && (int)n.Dso.DataStructureObjectType != BayLevelIEDType) 
				{
					n = n.GetParent();
				}
				
			} 
			catch 
			{
				n = null;
			}

			// A walk that reached a project node or the root, or failed, falls through to false.
			if (n != null && n.Dso != null) 
			{
				if ((int)n.Dso.DataStructureObjectType == BayLevelIEDType && n.Dso.HasProperty("ConnectionType")) 
				{
					if ((Connection)n.Dso.GetPropertyValue("ConnectionType") == Connection.VLDialUp) 
					{
						return true;
					}
					else 
					{
						return false;
					}
				}
			}		

			return false;
		}

		/// <summary>
		/// Supports the GetNumberOfRecordings method.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object that calls this method</param>
		public override bool IsNumberOfRecordingsAvailable(DRState state)
		{
			return true;
		}

		/// <summary>
		/// Returns the number of stored recordings in the disturbance recorder. 
		/// If this method is supported, the IsNumberOfRecordingsAvailable method must return true.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object</param>
		/// <returns>Number of stored recordings in disturbance recorder</returns>
		public override int GetNumberOfRecordings(DRState state, ref bool boolPossiblyMore)
		{
			// Every later path either assigns n from the reply or throws, so the initial -1 is not
			// returned.
			int									n					= -1;
			PCMParameterDescription[]			descriptors			= new PCMParameterDescription[1];

			descriptors[0]		= new PCMParameterDescription("225M16");
			// The inherited readReady and readStatusReady handlers are registered, and the result
			// is then taken from jobStatus and jobDesc once singleShotEvent is signalled.
			state.CommunicationWrapper.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(base.readReady);
			state.CommunicationWrapper.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(base.readStatusReady);
			// Reset before the job starts so a signal left from an earlier job does not end the
			// wait at once.
			singleShotEvent.Reset();

			// Any exception while checking the connection type is ignored, and the connection is
			// treated as not dial-up.
			bool isVLdialup = false;
			try
			{
				isVLdialup = IsParentVLDialup(state.NavigatorStructureObject);
			}
			catch {}



			// Retry values are stored on the shared wrapper and apply to the job started next.
			// Dial-up gets 9 retries 10 s apart instead of 5 retries 2 s apart.
			state.CommunicationWrapper.RetryCount	= 5;
			state.CommunicationWrapper.RetryDelay	= 2000;

			if (isVLdialup)
			{
				state.CommunicationWrapper.RetryCount = 9;
				state.CommunicationWrapper.RetryDelay = 10000;
			}
			state.CommunicationWrapper.StartParameterReadJob(descriptors, ParameterJobControl.Init);

			bool waitResult	= false;
			if (isVLdialup == true)
			{
				// Dial-up waits up to 90 s and other connections 10 s. A timeout throws
				// "Timeout!".
				waitResult = singleShotEvent.WaitOne(90000, false);
			}
			else
			{
                waitResult = singleShotEvent.WaitOne(10000, false);
			}
			if (waitResult == true)
			{
				switch (this.jobStatus)
				{
					case ParameterJobStatus.Error:
						throw new PCMToolException("Communication error!");
					case ParameterJobStatus.OK:
						if ( this.jobDesc.LongLength > 0)
						{
							// The value arrives as a string, so a non-numeric reply makes
							// int.Parse throw FormatException.
							n = int.Parse((string)this.jobDesc[0].Value);
						}
						else
						{
							throw new PCMToolException("Invalid return value");
						}
						break;
					default:
						throw new PCMToolException(jobStatus.ToString());
				}
			}
			else
			{
				throw new PCMToolException("Timeout!");
			}

			// With a count of 0 or less, the second read is skipped and that count is returned as
			// it is.
			if (n > 0)
			{
				descriptors				= new PCMParameterDescription[1];
				descriptors[0]			= new PCMParameterDescription("225V3");
				state.CommunicationWrapper.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(base.readReady);
				state.CommunicationWrapper.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(base.readStatusReady);
				singleShotEvent.Reset();
				state.CommunicationWrapper.StartParameterReadJob(descriptors, ParameterJobControl.Init);
				if (isVLdialup == true)
				{
					waitResult = singleShotEvent.WaitOne(90000, false);
				}
				else
				{
                    waitResult = singleShotEvent.WaitOne(10000, false);
				}
				
				if (waitResult == true)
				{
					switch(this.jobStatus)
					{
						case ParameterJobStatus.Error:
							throw new PCMToolException("Communication error!");
						case ParameterJobStatus.OK:
							if (this.jobDesc.LongLength > 0)
							{
								// Example: 225M16 reads 5 and 225V3 reads 2, so 4 is returned. Any
								// other 225V3 value leaves the count at 5.
								if (int.Parse((string)this.jobDesc[0].Value) == OVERWRITE_OPERATION_MODE)
								{
									n--;
								}
							}
							else
							{
								throw new PCMToolException("Invalid return value");
							}
							break;
						default:
							throw new PCMToolException(this.jobStatus.ToString());
					}
				}
				else
				{
					throw new PCMToolException("Timeout!");
				}
			}
			// All recordings are reported in one call, so the caller is never told to ask for
			// more.
			boolPossiblyMore = false;
			return n;
		}

		/// <summary>
		/// Returns a DataTable object containing information about the stored recordings.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object</param>
		/// <returns>DataTable object containing information about the stored recordings. </returns>
		public override DataTable GetAvailableRecordingsData(DRState state)
		{
			int 								mdescriptorCount	= 0;
			PCMParameterDescription[]			mdescriptors;
			String										trigChannelParameter			= "";

			// cw is the inherited wrapper field that the callbacks also use. It is taken from the
			// state here.
			cw = state.CommunicationWrapper;

			// Eleven slots: one trigger-related descriptor chosen from the header, then ten fixed
			// ones.
			mdescriptors			= new PCMParameterDescription[11];
			mdescriptorCount		= 0;
			
			// This local only names the file to read. The parsed header comes from the headerFile
			// field, which headerTransferReadySignal fills.
			PCMFileDescription	headerFile	= new PCMFileDescription(FileType.MEDREC16_File, "26");
			
			// The status handler signals only on Error and the ready handler only on OK. Either
			// outcome ends the wait; any other status keeps waiting until the timeout.
			cw.PCMFileJobStatusEventHandler = new PCMFileJobStatusEvent(headerTransferStatusSignal);
			cw.PCMFileJobReadyEventHandler = new PCMFileJobReadyEvent(headerTransferReadySignal);
			fileEvent.Reset();
			
			bool isVLdialup = false;
			try
			{
				isVLdialup = IsParentVLDialup(state.NavigatorStructureObject);
			}
			catch {}

			// The header transfer gets 6 retries 10 s apart, or 9 retries on dial-up.
			cw.RetryCount	= 6;
			cw.RetryDelay	= 10000;

			if (isVLdialup)
			{
				cw.RetryCount = 9;
				cw.RetryDelay = 10000;
			}

			cw.StartFileReadJob(headerFile, 0);

			bool headerWaitResult = false;
			if (isVLdialup == true)
			{
				headerWaitResult = fileEvent.WaitOne(90000, false);
			}
			else
			{
				// A file transfer waits up to 60 s, or 90 s on dial-up.
				headerWaitResult = fileEvent.WaitOne(60000, false);
			}
			if (headerWaitResult == true)
			{
				// Copied once from the volatile field so that the switch and the error message see
				// the same value.
				FileJobStatus s = fileJobStatus;
				switch(s)
				{
					case FileJobStatus.OK:
						this.header.Parse(this.headerFile);
						// -1 marks an absent trigger channel, and the analog channel is checked
						// first. Analog channel A=3 maps to parameter 225M62 (60+3-1), and digital
						// channel D=2 maps to 225M41 (40+2-1). With neither, 225V1 is read and
						// trigChannelParameter stays empty.
						if (this.header.TriggeringChannelA != -1)
						{
							trigChannelParameter = "225M" + (60 + this.header.TriggeringChannelA - 1).ToString();
							mdescriptors[mdescriptorCount++]		= new PCMParameterDescription(trigChannelParameter);
						}
						else if (this.header.TriggeringChannelD != -1)
						{
							trigChannelParameter = "225M" + (40 + this.header.TriggeringChannelD - 1).ToString();
							mdescriptors[mdescriptorCount++]		= new PCMParameterDescription(trigChannelParameter);
						}
						else
						{
							mdescriptors[mdescriptorCount++]		= new PCMParameterDescription("225V1");
						}
						break;
					default:
						throw new PCMToolException(s.ToString());
				}
			}
			else
			{
				throw new PCMToolException("Timeout!");
			}
	
			// These ten fixed descriptors fill the remaining slots, eleven in total.
			mdescriptors[mdescriptorCount++]		= new PCMParameterDescription("225M18");
			mdescriptors[mdescriptorCount++]		= new PCMParameterDescription("225M13");
			mdescriptors[mdescriptorCount++]		= new PCMParameterDescription("225M14");
			mdescriptors[mdescriptorCount++]		= new PCMParameterDescription("225M19");
			mdescriptors[mdescriptorCount++]		= new PCMParameterDescription("225M15");
			mdescriptors[mdescriptorCount++]		= new PCMParameterDescription("225M16");
			mdescriptors[mdescriptorCount++]		= new PCMParameterDescription("225M20");
			mdescriptors[mdescriptorCount++]		= new PCMParameterDescription("225V5");
			mdescriptors[mdescriptorCount++]		= new PCMParameterDescription("225M11");
			mdescriptors[mdescriptorCount++]		= new PCMParameterDescription("F");


			// defineParameters stores the replies in parameterTable and sets readEvent.
			// parameterStatus reports only a Failed status.
			cw.PCMParameterJobStatusEventHandler	= new PCMParameterJobStatusEvent(parameterStatus);
			cw.PCMParameterJobReadyEventHandler		= new PCMParameterJobReadyEvent(defineParameters);

			RecordingInformationCollection recordings	= new RecordingInformationCollection();
			
			readEvent.Reset();
			
			cw.StartParameterReadJob(mdescriptors, ParameterJobControl.Init);
			
			bool waitResult = false;
			if (isVLdialup == true)
			{
				waitResult = readEvent.WaitOne(90000, false);
			}
			else
			{
				waitResult = readEvent.WaitOne(60000, false);
			}
			if (waitResult == true)
			{
				switch(parameterJobStatus)
				{
					case ParameterJobStatus.Error:
						throw new PCMToolException("Communication error!");
					case ParameterJobStatus.OK:
						recordings.Clear();
						
						// At most one recording is built, and it is always numbered 1.
						RecordingInformationMedrec16 recordingInfo		= new RecordingInformationMedrec16();

						recordingInfo.RecordingIdentity			= 1;
						// Each value is parsed from the string cached by defineParameters. A key
						// absent from the reply yields null, and int.Parse then throws.
						recordingInfo.AIChannelsUsed			= int.Parse((string)parameterTable["225M13"]);
						recordingInfo.BIChannelsUsed			= int.Parse((string)parameterTable["225M14"]);
						recordingInfo.SystemFreq				= int.Parse((string)parameterTable["225M19"]);
						recordingInfo.SamplingFrequency			= int.Parse((string)parameterTable["225M15"]);
						recordingInfo.RecorderId				= (string)parameterTable["225M18"];
						recordingInfo.IEDType					= (string)parameterTable["F"];
						recordingInfo.ObjectName				= (string)parameterTable["225M20"];
						recordingInfo.IEDName					= "";
						recordingInfo.StationId					= "";
						recordingInfo.IEDNumber					= "";
						recordingInfo.RecordingNumber			= "1";
						// Example: RecordingLength 125 blocks, TaskSamples 4 and SamplingFrequency
						// 1000 give 125*4/1000 = 0.5, shown as 0.5s. The decimal cast keeps the
						// fraction that integer division would drop.
						recordingInfo.TotalRecordingTime		= ((decimal)header.RecordingLength*this.header.TaskSamples/recordingInfo.SamplingFrequency).ToString() + "s";
						// An external trigger in the header comes first. Otherwise, when no
						// trigger channel was found, 225V1 = 0 gives External and any other number
						// gives Periodic, while a failed conversion leaves TrigChannel unset. In
						// the last case the configured name read for the trigger channel is used.
						if (header.TriggeringExternal != -1)
						{
							recordingInfo.TrigChannel				= "External";
						}
						else if (trigChannelParameter == "")
						{
							try
							{
								if (Convert.ToInt32(parameterTable["225V1"]) == 0)
								{
									recordingInfo.TrigChannel				= "External";
								}
								else
								{
									recordingInfo.TrigChannel				= "Periodic";
								}
							}
							catch {}
						}
						else
						{
							recordingInfo.TrigChannel				= (string)parameterTable[trigChannelParameter];
						}
						recordingInfo.TrigDateTime				= header.TriggeringTime.ToString();
						// Example: 225V5 reads 25, giving 25% before the trigger and 75% after it.
						recordingInfo.PreTriggeringTimeSetting		= (string)parameterTable["225V5"] + "%";
						recordingInfo.PostTriggeringTimeSetting		= (100 - int.Parse((string)parameterTable["225V5"])).ToString() + "%";
						// Example: TriggeringPoint 100 of RecordingLength 500, with TaskSamples 4
						// and 1000 Hz, gives 100*4/1000 = 0.4 s before the trigger and 400*4/1000
						// = 1.6 s after it.
						decimal preTriggeringTime					= (decimal)this.header.TriggeringPoint*this.header.TaskSamples/recordingInfo.SamplingFrequency;
						decimal postTriggeringTime					= (header.RecordingLength - this.header.TriggeringPoint)*(decimal)this.header.TaskSamples/recordingInfo.SamplingFrequency;
						recordingInfo.PreTriggeringTime				= preTriggeringTime.ToString() + "s";
						recordingInfo.PostTriggeringTime			= postTriggeringTime.ToString() + "s";

						// Stays EMPTY when no Station ancestor is found or the lookup throws.
						string	stationName	= "EMPTY";
						try
						{
							IPCMNavigatorStructureObject parentNso = null;
							if ((parentNso = GetParentNso(state.NavigatorStructureObject, DataStructureObjectType.Station)) != null)
								stationName = parentNso.Caption;
						}
						catch {}
						
						recordingInfo.StationId						= stationName;
						recordings.Add(recordingInfo);

						break;
					default:
						throw new PCMToolException(parameterJobStatus.ToString());
				}
			}
			else
			{
				throw new PCMToolException("Timeout!");
			}
			// Only reached after a successful read, since every other path throws. A stored count
			// of 0 clears the list, so an empty table is returned.
			if (waitResult == true)
			{
				if (int.Parse((string)parameterTable["225M16"]) == 0)
				{
					recordings.Clear();
				}
			}
			return recordings.GetDataTable();
		}

		/// <summary>
		/// Supports the ExecuteManualTrig method.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object that calls this method</param>
		public override bool IsExecuteManualTrigPossible(DRState state)
		{
			return true;
		}

		/// <summary>
		/// Sends a manual trigger signal to the object represented by the current disturbance recorder object. 
		/// If this method is supported, the IsExecuteManualTriggPosiible method must return the value true.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object</param>
		public override void ExecuteManualTrig(DRState state)
		{
			// remoteTriggering uses the inherited state and cw fields, so both are set before it
			// runs.
			base.State = state;
			cw = state.CommunicationWrapper;
			remoteTriggering();
		}

		/// <summary>
		/// Supports the ClearLEDs method.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object that calls this method</param>
		public override bool IsClearLEDsPossible(DRState state)
		{
			return true;
		}

		/// <summary>
		/// Acknowledges all stored HMI LEDs 
		/// If this method is supported, the IsClearLEDsPossible method must return the value true.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object</param>
		public override void ClearLEDs(DRState state)
		{
			// Both descriptors name 1V11 and go out in one write job, first 1 and then 0, which
			// leaves the parameter at 0.
			PCMParameterDescription[]	descriptors	= new PCMParameterDescription[2];

			descriptors[0]	= new PCMParameterDescription("1V11","1");
			descriptors[1]	= new PCMParameterDescription("1V11","0");
			state.CommunicationWrapper.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(base.readReady);
			state.CommunicationWrapper.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(base.readStatusReady);
			singleShotEvent.Reset();

			bool isVLdialup = false;
			try
			{
				isVLdialup = IsParentVLDialup(state.NavigatorStructureObject);
			}
			catch {}


			state.CommunicationWrapper.RetryCount	= 5;
			state.CommunicationWrapper.RetryDelay	= 2000;

			if (isVLdialup)
			{
				state.CommunicationWrapper.RetryCount = 9;
				state.CommunicationWrapper.RetryDelay = 10000;
			}
			
			state.CommunicationWrapper.StartParameterWriteJob( descriptors, ParameterJobControl.Init );
			bool waitResult							= false;
			if (isVLdialup == true)
			{
				waitResult = singleShotEvent.WaitOne( 90000, false );
			}
			else
			{
				waitResult = singleShotEvent.WaitOne( 10000, false );
			}
			if( waitResult )
			{
				switch( this.jobStatus )
				{
					case ParameterJobStatus.Error:
						throw new PCMToolException("Communication error!");
					case ParameterJobStatus.OK:
						// On success the result is reported through sendReadyEvent as well as by
						// returning normally.
						sendReadyEvent(DRJobStatus.OK);
						break;
					default:
						throw new PCMToolException(this.jobStatus.ToString());
				}
			}
			else
			{
				throw new PCMToolException("Timeout!");
			}
		}

		/// <summary>
		/// Supports the UploadIEDRecordings method.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object that calls this method</param>
		public override bool IsUploadIEDRecordingSubsetPossible(DRState state)
		{
			return true;
		}

		/// <summary>
		/// Uploads the disturbance recordings (stored in the object represented by the current disturbance recorder object) to
		/// the file specified by the strSavePath parameter.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object</param>
		/// <param name="strSavePath"> Full path and file name to where the disturbance recorder data should be saved. </param>
		public override void UploadIEDRecordings(DRState state, string strSavePath)
		{
			// Upload blocks only during the parameter reads. Later steps run in wrapper callbacks,
			// and the outcome reaches the caller through sendData or sendStatus rather than a
			// return value.
			base.State			= state;
            cw					= state.CommunicationWrapper;
			Upload();
		}

		/// <summary>
		/// This method is an extension of the UploadIEDRecordings(strSavePath) method, allowing the 
		/// disturbance recording manager to be aware of which recordings should be uploaded.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object</param>
		/// <param name="alRecordingIds"> Collection of RecordingInformation object</param>
		/// <param name="strSavePath">Full path and file name to where the disturbance recorder data should be saved.</param>
		public override void UploadIEDRecordings(DRState state, ArrayList alRecordingIds, string strSavePath)
		{
			// Does the same as the two-argument overload: Upload always fetches recording 1.
			base.State			= state;
            cw					= state.CommunicationWrapper;
			Upload();
		}
		
		/// <summary>
		/// Supports the DeleteRecordings method.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object that calls this method</param>
		public override bool IsDeleteRecordingSubsetPossible(DRState state)
		{
			return true;
		}

		/// <summary>
		/// Deletes all stored disturbance recordings in the object represented by the current disturbance recorder object. 
		/// The parameter that deletes the recordings is toggled "1 - 0".
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object</param>
		public override void DeleteRecordings(DRState state)
		{
			// Writes 225M2 as 1 and then 0 in a single job. The result comes through
			// sendReadyEvent or an exception.
			PCMParameterDescription[]		descriptors		= new PCMParameterDescription[2];

			descriptors[0]	= new PCMParameterDescription("225M2","1");
			descriptors[1]	= new PCMParameterDescription("225M2","0");
			cw = state.CommunicationWrapper;
			cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(base.readReady);
			cw.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(base.readStatusReady);
			singleShotEvent.Reset();

			bool isVLdialup = false;
			try
			{
				isVLdialup = IsParentVLDialup(state.NavigatorStructureObject);
			}
			catch {}


			cw.RetryCount	= 5;
			cw.RetryDelay	= 2000;

			if (isVLdialup)
			{
				cw.RetryCount = 9;
				cw.RetryDelay = 10000;
			}

			cw.StartParameterWriteJob( descriptors, ParameterJobControl.Init );
			bool waitResult							= false;
			if (isVLdialup == true)
			{
				waitResult = singleShotEvent.WaitOne( 90000, false );
			}
			else
			{
				waitResult = singleShotEvent.WaitOne( 10000, false );
			}
			if( waitResult )
			{
				switch( this.jobStatus )
				{
					case ParameterJobStatus.Error:
						throw new PCMToolException("Communication error!");
					case ParameterJobStatus.OK:
						sendReadyEvent(DRJobStatus.OK);
						break;
					default:
						throw new PCMToolException(jobStatus.ToString());
				}
			}
			else
			{
				throw new PCMToolException("Timeout!");
			}
		}

		/// <summary>
		/// This method is an extension of the DeleteRecordings() method. 
		/// It toggles the data valid parameter "1 - 0" of the recording.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object</param>
		public override void DeleteRecordings(DRState state, ArrayList alRecordingIds)
		{
			// The same toggle as DeleteRecordings(state), but on 225V33, which the upload chain
			// also sets to 1 and back to 0.
			PCMParameterDescription[]		descriptors		= new PCMParameterDescription[2];

			descriptors[0]	= new PCMParameterDescription("225V33","1");
			descriptors[1]	= new PCMParameterDescription("225V33","0");
			cw = state.CommunicationWrapper;
			cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(base.readReady);
			cw.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(base.readStatusReady);
			singleShotEvent.Reset();

			bool isVLdialup = false;
			try
			{
				isVLdialup = IsParentVLDialup(state.NavigatorStructureObject);
			}
			catch {}


			cw.RetryCount	= 5;
			cw.RetryDelay	= 2000;

			if (isVLdialup)
			{
				cw.RetryCount = 9;
				cw.RetryDelay = 10000;
			}

			cw.StartParameterWriteJob( descriptors, ParameterJobControl.Init );
			bool waitResult							= false;
			if (isVLdialup == true)
			{
				waitResult = singleShotEvent.WaitOne( 90000, false );
			}
			else
			{
				waitResult = singleShotEvent.WaitOne( 10000, false );
			}
			if( waitResult )
			{
				switch( this.jobStatus )
				{
					case ParameterJobStatus.Error:
						throw new PCMToolException("Communication error!");
					case ParameterJobStatus.OK:
						sendReadyEvent(DRJobStatus.OK);
						break;
					default:
						throw new PCMToolException(jobStatus.ToString());
				}
			}
			else
			{
				throw new PCMToolException("Timeout!");
			}
		}
		
		/// <summary>
		/// Supports the GetMapFile method.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object</param>
		public override bool IsMapFileAvailable(DRState state)
		{
			// No map file is offered, and GetMapFile returns null to match.
			return false;
		}


		/// <summary>
		/// Returns the Map file with mapping of analog channels 
		/// If this method is supported, the IsMapFilePossible method must return true.
		/// </summary>
		/// <param name="state">Reference to the disturbance recorder state object</param>
		public override string GetMapFile(DRState state)
		{
			return null;
		}

		/// <summary>
		/// Splits a 16-bit word into a 4-bit exponent (top bits), a sign bit (0x0800) and an 11-bit
		/// mantissa. The value is 2^(exp-10)*(1+m/2048)*1000 when the sign bit is clear, or
		/// 2^(exp-10)*(m/2048-2)*1000 when set. Adding or subtracting 0.5 before truncation rounds
		/// half away from zero.
		/// </summary>
		protected int convertSample(short sample)
		{
			int		exp		= (sample & 0xF000) >> 12;
			int		sign	= (sample & 0x0800);
			int		mantissa	= (sample & 0x07FF);
			int		res;
			double	scaled;

			// Example: 0xA400 has exp 10, sign clear and mantissa 1024, so 1*(0.5+1)*1000+0.5 =
			// 1500.5, truncated to 1500. 0xA800 has exp 10, sign set and mantissa 0, so
			// 1*(0-2)*1000-0.5 = -2000.5, truncated to -2000.
			if (sign == 0)
			{
				scaled	= Math.Pow(2,(exp - 10))*(mantissa/2048.0 + 1.0)*SCALING_FACTOR;
				scaled += 0.5;
			}
			else
			{
				scaled	= Math.Pow(2,(exp - 10))*(mantissa/2048.0 - 2.0)*SCALING_FACTOR;
				scaled -= 0.5;
			}
			
			res		= (int)scaled;

			return res;
		}

		/// <summary>
		/// Reads the data file as RecordingLength blocks. Each block holds TaskSamples rows of
		/// AnalogChannelCount big-endian words, one spare word, a filler word when
		/// channels*TaskSamples is odd, and one digital word. This layout matches
		/// getRecordingLengthInBytes, and a shorter buffer makes BinaryReader throw
		/// EndOfStreamException.
		/// </summary>
		protected void decodeData(PCMFileDescription fd)
		{
			int						j, n, k, analog;
			short					digitalWord;
			bool					isOdd;
			MemoryStream			mem		= new MemoryStream(fd.Bytes, 0, fd.Bytes.Length);
			BinaryReader			rdr		= new BinaryReader(mem);

			// AnalogChannelCount comes from the channels defineChannels added, which
			// headerTransferReady does before requesting this file. Example: 3 channels and 1 task
			// sample give 3 words, an odd count, so each block has a filler word.
			if ((comtrade.AnalogChannelCount*header.TaskSamples%2) == 0)
				isOdd = false;
			else
				isOdd = true;

			for(j=0; j<this.header.RecordingLength; j++)
			{
				for(n=0; n<this.header.TaskSamples;n++)
				{
					for(k=0; k<comtrade.AnalogChannelCount; k++)
					{
						// NetworkToHostOrder turns the big-endian word into host order before
						// convertSample decodes it.
						analog		= convertSample(System.Net.IPAddress.NetworkToHostOrder(rdr.ReadInt16()));
						comtrade.AddAnalogSample(k, analog);
					}
				}
				
				rdr.ReadInt16(); // The spare word
				if (isOdd)
					rdr.ReadInt16(); // The filler word

				digitalWord	= System.Net.IPAddress.NetworkToHostOrder(rdr.ReadInt16());
				// decodeDigitalSample is called once per task sample with the same word, matching
				// the TaskSamples analog rows of the block.
				for(k=0; k<this.header.TaskSamples;k++)
				{
					decodeDigitalSample(digitalWord);
				}
			}
		}

		/// <summary>
		/// Accepts only the list [1]. A longer list or another id throws, and an empty list throws
		/// ArgumentOutOfRangeException from idList[0]. The write sets 225V33 to 0 with both
		/// handlers cleared, so no completion is awaited or reported. cw must already be set by an
		/// earlier call.
		/// </summary>
		public override void DeleteRecordings(ArrayList idList)
		{
			if (idList.Count > 1 || (int)idList[0] != 1)
			{
				throw new PCMToolException("RecordID list invalid!");
			}
			PCMParameterDescription[]		descriptors		= new PCMParameterDescription[1];
			
			descriptors[0]	= new PCMParameterDescription("225V33","0");
			cw.PCMParameterJobStatusEventHandler = null;
			cw.PCMParameterJobReadyEventHandler = null;
			cw.StartParameterWriteJob( descriptors, ParameterJobControl.Init );
		}

		public void Upload()
		{
			// A fresh COMTRADEData per upload, so channels and samples from an earlier upload are
			// not mixed in.
			comtrade							= new COMTRADEData();
			comtrade.COMTRADEDataFileType	= DataFileType.Binary;

			string			stationName		= "EMPTY";
			try
			{
				IPCMNavigatorStructureObject parentNso = null;
				if ((parentNso = GetParentNso(state.NavigatorStructureObject, DataStructureObjectType.Station)) != null)
					stationName = parentNso.Caption;
			}
			catch {}
			comtrade.StationName				= stationName;

			try
			{
				IPCMTool tool					= state.NavigatorStructureObject.Kernel.GetToolDescriptorInstance("DRHToolPCM600") as IPCMTool;
				string	softwareName			= "";
				string	softwareVersion			= "";
			
				softwareName					= tool.Name;
				// Example: a FullName of "Name, Version=a.b.c.d, Culture=..." is cut to
				// "Version=a.b.c.d, ...", then the 8 characters of "Version=" are skipped up to
				// the first comma, leaving "a.b.c.d". Any failure, such as a missing tool making
				// tool null, leaves both fields unset.
				softwareVersion					= tool.GetType().Assembly.FullName;
				softwareVersion					= softwareVersion.Substring(softwareVersion.IndexOf("Version="));
				softwareVersion					= softwareVersion.Substring(8, softwareVersion.IndexOf(",") - 8);
				comtrade.SoftwareName			= softwareName;
				comtrade.SoftwareVersion		= softwareVersion;
			}
			catch {}
		
			// Must be false before the chain starts, so the first header transfer defines channels
			// and requests the data file.
			dataFileTransferred					= false;

			// Only recording 1 is handled.
			base.ActiveRecordID					= "1";
			readParameters();
		}

		/// <summary>
		/// Polls 225V32 up to four times. A nonzero value writes 225V33 = 1 and hands over to
		/// readDataValidity. A 0 read before the data file has arrived, or on an earlier poll,
		/// waits 200 ms and polls again. After the transfer, a 0 on the fourth poll calls sendData.
		/// </summary>
		protected void readTransferDataValidParameter()
		{
			PCMParameterDescription[]		descriptors		= new PCMParameterDescription[1];

			descriptors[0]							= new PCMParameterDescription("225V32");
			cw.PCMParameterJobStatusEventHandler	= new PCMParameterJobStatusEvent(parameterStatus);
			cw.PCMParameterJobReadyEventHandler		= new PCMParameterJobReadyEvent(defineParameters);
			readEvent.Reset();

			bool isVLdialup = false;
			try
			{
				isVLdialup = IsParentVLDialup(state.NavigatorStructureObject);
			}
			catch {}


			cw.RetryCount	= 5;
			cw.RetryDelay	= 2000;

			if (isVLdialup)
			{
				cw.RetryCount = 9;
				cw.RetryDelay = 10000;
			}

			cw.StartParameterReadJob(descriptors, ParameterJobControl.Init);
	
			int	i	= 0;
			for (i=0;i<4; i++)
			{
				bool	waitResult;
					
				if (isVLdialup == true)
				{
					waitResult = readEvent.WaitOne(90000, false);
				}
				else
				{
					waitResult = readEvent.WaitOne(10000, false);
				}
				if (waitResult == true)
				{		 
					if (parameterJobStatus == ParameterJobStatus.OK)
					{
						int		tdv		= int.Parse((string)parameterTable["225V32"]);
						if (tdv == 0)
						{
							// Data now valid
							if (dataFileTransferred == true)
							{
								if (i >= 3)
								{
									sendData(DRJobStatus.OK);
									break;
								}
							}
							
							System.Threading.Thread.Sleep(200);
							readEvent.Reset();
							cw.StartParameterReadJob(descriptors, ParameterJobControl.Init);
						}
						else
						{
							// Data not valid, set it valid
							descriptors				= new PCMParameterDescription[1];
							descriptors[0]			= new PCMParameterDescription("225V33","1");
							cw.PCMParameterJobStatusEventHandler	= new PCMParameterJobStatusEvent(parameterStatus);
							cw.PCMParameterJobReadyEventHandler		= new PCMParameterJobReadyEvent(readDataValidity);
							cw.StartParameterWriteJob(descriptors, ParameterJobControl.Init);
							break;
						}
					}
				}
			}
			// After a break i is 3 or less. If all four polls pass without one, i ends at 4 and
			// Error is reported.
			if (i > 3)
			{
				sendStatus(DRJobStatus.Error);
			}
		}
	
		/// <summary>
		/// Ready callback of the 225V33 = 1 write. It polls 225V32 up to three times. A 0 after the
		/// data arrived calls sendData, and a 0 before reports Error and polls again. A nonzero
		/// value waits 2 s, starts the header file 26 read with headerTransferReady, waits 2 s more
		/// and stops. A failed write, failed read or timeout reports Error.
		/// </summary>
		private void readDataValidity(ParameterJobStatus status, PCMParameterDescription[] data)
		{
			if (status == ParameterJobStatus.OK)
			{
				PCMParameterDescription[]		descriptors		= new PCMParameterDescription[1];

				descriptors[0]						= new PCMParameterDescription("225V32");
				
				System.Threading.Thread.Sleep(100);

				cw.PCMParameterJobStatusEventHandler	= new PCMParameterJobStatusEvent(parameterStatus);
				cw.PCMParameterJobReadyEventHandler		= new PCMParameterJobReadyEvent(defineParameters);
			
				// Wait until the data is valid. Before start transmitting file
				int		i	= 0;
				for (i=0; i<3; i++)
				{
					readEvent.Reset();

					bool isVLdialup = false;
					try
					{
						isVLdialup = IsParentVLDialup(state.NavigatorStructureObject);
					}
					catch {}


					cw.RetryCount	= 5;
					cw.RetryDelay	= 2000;

					if (isVLdialup)
					{
						cw.RetryCount = 9;
						cw.RetryDelay = 10000;
					}
				
					cw.StartParameterReadJob(descriptors, ParameterJobControl.Init);

					bool waitResult = false;
					if (isVLdialup == true)
					{
						waitResult = readEvent.WaitOne(90000, false);
					}
					else
					{
						waitResult = readEvent.WaitOne(10000, false);
					}
					if (waitResult == true)
					{		 
					
						if (parameterJobStatus == ParameterJobStatus.OK)
						{
							int		tdv		= int.Parse((string)parameterTable["225V32"]);

							if (tdv == 0)
							{
								// Data now valid
								if (dataFileTransferred == true)
								{
									sendData(DRJobStatus.OK);
									break;
								}
								else
								{
									sendStatus(DRJobStatus.Error);
								}
							}
							else
							{
								System.Threading.Thread.Sleep(2000);
								PCMFileDescription		headerFile		= new PCMFileDescription(FileType.MEDREC16_File, "26");
								cw.PCMFileJobStatusEventHandler	= new PCMFileJobStatusEvent(headerTransferStatus);
								cw.PCMFileJobReadyEventHandler	= new PCMFileJobReadyEvent(headerTransferReady);
								cw.StartFileReadJob(headerFile, 0);
							
								System.Threading.Thread.Sleep(2000);
								break;
							}
						}
						else
						{
							sendStatus(DRJobStatus.Error);
						}
					}
					else
					{
						sendStatus(DRJobStatus.Error);
					}
				}
			}
			else
			{
				sendStatus(DRJobStatus.Error);
			}
		}

		/// <summary>
		/// Reports only Error. OK and other statuses leave the work to headerTransferReady.
		/// </summary>
		private void headerTransferStatus(FileJobStatus status)
		{
			if (status == FileJobStatus.OK)
			{
			}
			else if (status == FileJobStatus.Error)
			{
				sendStatus(DRJobStatus.Error);
			}
		}

		/// <summary>
		/// Signals only on Error. An OK status is left to the ready callback, which also delivers
		/// the file.
		/// </summary>
		private void headerTransferStatusSignal(FileJobStatus status)
		{
			if (status == FileJobStatus.Error)
			{
				fileJobStatus	= status;
				fileEvent.Set();
			}
		}
		
		/// <summary>
		/// Stores the status and file before setting fileEvent so both are in place when the
		/// waiting thread wakes. Ready calls that are not OK are ignored.
		/// </summary>
		private void headerTransferReadySignal(FileJobStatus status, PCMFileDescription fd)
		{
			if (status == FileJobStatus.OK)
			{
				fileJobStatus	= status;
				headerFile		= fd;
				fileEvent.Set();
			}
		}
		
		/// <summary>
		/// Parses the header, then branches on dataFileTransferred. On the first pass it sets the
		/// timestamps and trigger channels, defines channels and reads data file 27 of the computed
		/// size. On a later pass, an extension recording in the header starts another data file
		/// read; otherwise sendData delivers the data.
		/// </summary>
		private void headerTransferReady(FileJobStatus status, PCMFileDescription fd)
		{
			if (status == FileJobStatus.OK)
			{
				this.header.Parse(fd);
				if (dataFileTransferred == true)
				{
					if (this.header.ExtensionRecording == true)
					{
						int						bytes		= getRecordingLengthInBytes();
						PCMFileDescription		dataFile		= new PCMFileDescription(FileType.MEDREC16_File, "27", bytes);
						cw.PCMFileJobReadyEventHandler	= new PCMFileJobReadyEvent(dataTransferReady);
						cw.StartFileReadJob(dataFile, bytes);
					}
					else
					{
						sendData(DRJobStatus.OK);
					}
				}
				else
				{
					int						samplingRate	= int.Parse((string)this.parameterTable["225M15"]);
					// Example: TriggeringPoint 100, TaskSamples 4 and 225M15 = 1000 give 0.4 s, so
					// the first sample is stamped 0.4 s before the trigger time.
					decimal					preTriggerSeconds	= (decimal)this.header.TriggeringPoint*this.header.TaskSamples/samplingRate;
					TimeStamp				firstSampleTime	= this.header.TriggeringTime.Clone();
					firstSampleTime.subtract(preTriggerSeconds);

					comtrade.TriggerPointTimeStamp	= header.TriggeringTime;
					comtrade.DataValueTimeStamp		= firstSampleTime;

					if (this.header.TriggeringChannelA != -1)
					{
						comtrade.TriggeringChannelA		= this.header.TriggeringChannelA;
					}
					if (this.header.TriggeringChannelD != -1)
					{
						comtrade.TriggeringChannelD		= this.header.TriggeringChannelD;
					}

					// Runs first because the byte count below and decodeData both depend on
					// comtrade.AnalogChannelCount.
					defineChannels();	

					int						bytes			= getRecordingLengthInBytes();
					PCMFileDescription		dataFile		= new PCMFileDescription(FileType.MEDREC16_File, "27", bytes);
					cw.PCMFileJobReadyEventHandler	= new PCMFileJobReadyEvent(dataTransferReady);
					cw.PCMFileJobStatusEventHandler	= new PCMFileJobStatusEvent(dataTransferStatus);
					cw.StartFileReadJob(dataFile, bytes);
				}
			}
			else
			{
				sendStatus(DRJobStatus.Error);
			}
		}

		private int getRecordingLengthInBytes()
		{
			// Example: RecordingLength 10, TaskSamples 4 and 3 analog channels give 12 words per
			// block, an even count: 10*4*3*2 + 10*4 = 280 bytes. With 1 task sample the 3 words
			// are odd: 10*1*3*2 + 10*6 = 120 bytes.
			int ret = 0;
			// Calculate recording file size, 2 bytes spare word + 2 bytes
			// filler word odd number of analog channels in the file
			if ((comtrade.AnalogChannelCount * this.header.TaskSamples) % 2 == 0)
			{
				// A block holds the analog words of its task samples, then the spare and the
				// digital word: RecordingLength*4 bytes (or *6 with the filler word) in all.
				ret = this.header.RecordingLength * this.header.TaskSamples *
					comtrade.AnalogChannelCount * 2 + this.header.RecordingLength * 4;
			}
			else
			{
				ret = this.header.RecordingLength * this.header.TaskSamples *
					comtrade.AnalogChannelCount*2 + this.header.RecordingLength * 6;
			}
			return ret;
		}
		private void dataTransferStatus(FileJobStatus status)
		{
		}

		/// <summary>
		/// On OK it marks the transfer done and decodes. In every case unLockData then clears
		/// 225V33 and starts the validity poll again, which now takes the dataFileTransferred
		/// branches.
		/// </summary>
		private void dataTransferReady(FileJobStatus status, PCMFileDescription fd)
		{
			if (status == FileJobStatus.OK)
			{
				dataFileTransferred		= true;
				decodeData(fd);
			}
			else
			{
				sendStatus(DRJobStatus.Error);
			}
			unLockData();
		}
		
		/// <summary>
		/// Writes 225V33 = 0 after a fixed 10 s pause and waits on writeEvent through
		/// parameterTransferReady. Only the ready handler is replaced; the status handler stays as
		/// last set. On success it reopens the session and polls validity again; otherwise it
		/// reports Error.
		/// </summary>
		protected void unLockData()
		{
			PCMParameterDescription[]		descriptors		= new PCMParameterDescription[1];

			descriptors[0]						= new PCMParameterDescription("225V33","0");
			cw.PCMParameterJobReadyEventHandler			= new PCMParameterJobReadyEvent(parameterTransferReady);
			writeEvent.Reset();

			bool isVLdialup = false;
			try
			{
				isVLdialup = IsParentVLDialup(state.NavigatorStructureObject);
			}
			catch {}


			cw.RetryCount	= 5;
			cw.RetryDelay	= 2000;

			if (isVLdialup)
			{
				cw.RetryCount = 9;
				cw.RetryDelay = 10000;
			}

			System.Threading.Thread.Sleep(10000);
			cw.StartParameterWriteJob(descriptors, ParameterJobControl.Init);
			bool waitResult = false;
			if (isVLdialup == true)
			{
				waitResult = writeEvent.WaitOne(90000, false);
			}
			else
			{
				waitResult = writeEvent.WaitOne(10000, false);
			}
			if (waitResult == true)
			{		 
				if (parameterJobStatus == ParameterJobStatus.OK)
				{
					// The session is ended and begun again under the current user from the UMS
					// tool only after the unlock write succeeded.
					this.cw.EndSession();
					IPCMUserManagement user = (IPCMUserManagement) State.NavigatorStructureObject.Kernel.GetToolDescriptorInstance("UMS");
					string userName = user.GetUserName();
					State.CommunicationWrapper.BeginSession(State.NavigatorStructureObject, "127.0.0.1", "DRCommDispatcher", userName);
					// cw is reloaded from State so later jobs go through the wrapper after the new
					// session begins.
					cw = State.CommunicationWrapper;

					readTransferDataValidParameter();
				}
				else
				{
					sendStatus(DRJobStatus.Error);
				}
			}
			else
			{
				sendStatus(DRJobStatus.Error);
			}
		}
		
		private void activateNextRecording()
		{
			int						i, index		= 0;
			PCMParameterDescription[]		descriptors		= new PCMParameterDescription[57];

			index	= 0;
			for(i=40; i<56; i++)
			{
				descriptors[index]		= new PCMParameterDescription("225M" + i);
				index++;
			}
			for(i=60; i<76; i++)
			{
				descriptors[index]		= new PCMParameterDescription("225M" + i);
				index++;
			}
			for(i=80; i<96; i++)
			{
				descriptors[index]		= new PCMParameterDescription("225M" + i);
				index++;
			}
			for(i=14; i<16; i++)
			{
				descriptors[index]		= new PCMParameterDescription("225M" + i);
				index++;
			}
			for(i=18; i<21; i++)
			{
				descriptors[index]		= new PCMParameterDescription("225M" + i);
				index++;
			}
			descriptors[index]		= new PCMParameterDescription("225M100");
			index++;
			descriptors[index]		= new PCMParameterDescription("225M11");
			index++;
			descriptors[index]		= new PCMParameterDescription("225M12");
			index++;
			descriptors[index]		= new PCMParameterDescription("225M16");
			
			cw.PCMParameterJobReadyEventHandler		= new PCMParameterJobReadyEvent(base.readReady);
			cw.PCMParameterJobStatusEventHandler	= new PCMParameterJobStatusEvent(base.readStatusReady);
		

			bool isVLdialup = false;
			try
			{
				isVLdialup = IsParentVLDialup(state.NavigatorStructureObject);
			}
			catch {}


			cw.RetryCount							= 10;
			cw.RetryDelay							= 6000;

			if (isVLdialup)
			{
				cw.RetryCount = 9;
				cw.RetryDelay = 10000;
			}

			for (i=0; i<3; i++)
			{
				singleShotEvent.Reset();
				cw.StartParameterReadJob(descriptors, ParameterJobControl.Init);
				bool waitResult = false;
				if (isVLdialup == true)
				{
					waitResult = readEvent.WaitOne(90000, false);
				}
				else
				{
					waitResult = readEvent.WaitOne(60000, false);
				}
				if (waitResult == true)
				{ 		 
					if (parameterJobStatus == ParameterJobStatus.OK)
					{
						readTransferDataValidParameter();
						break;
					}
					else
					{
						sendStatus(DRJobStatus.Error);
					}
				}
				else
				{
                    sendStatus(DRJobStatus.Error);
				}
			}
		}

		protected void readParameters()
		{
			int						i, n;
			// 57 slots: 225M40-55, 225M60-75 and 225M80-95 (48), 225M14-15 (2), 225M18-20 (3),
			// then 225M100, 225M11, 225M12 and 225M16. 48+2+3+4 = 57 fills the array exactly.
			PCMParameterDescription[]		descriptors		= new PCMParameterDescription[57];

			n		= 0;
			for(i=40; i<56; i++)
			{
				descriptors[n]		= new PCMParameterDescription("225M" + i);
				n++;
			}
			for(i=60; i<76; i++)
			{
				descriptors[n]		= new PCMParameterDescription("225M" + i);
				n++;
			}
			for(i=80; i<96; i++)
			{
				descriptors[n]		= new PCMParameterDescription("225M" + i);
				n++;
			}
			for(i=14; i<16; i++)
			{
				descriptors[n]		= new PCMParameterDescription("225M" + i);
				n++;
			}
			for(i=18; i<21; i++)
			{
				descriptors[n]		= new PCMParameterDescription("225M" + i);
				n++;
			}
			descriptors[n]		= new PCMParameterDescription("225M100");
			n++;
			descriptors[n]		= new PCMParameterDescription("225M11");
			n++;
			descriptors[n]		= new PCMParameterDescription("225M12");
			n++;
			descriptors[n]		= new PCMParameterDescription("225M16");
			
			cw.PCMParameterJobStatusEventHandler	= new PCMParameterJobStatusEvent(parameterStatus);
			cw.PCMParameterJobReadyEventHandler		= new PCMParameterJobReadyEvent(defineParameters);
			
			bool isVLdialup = false;
			try
			{
				isVLdialup = IsParentVLDialup(state.NavigatorStructureObject);
			}
			catch {}


			// 6 retries 10 s apart, or 9 on dial-up.
			cw.RetryCount							= 6;
			cw.RetryDelay							= 10000;

			if (isVLdialup)
			{
				cw.RetryCount = 9;
				cw.RetryDelay = 10000;
			}

			// Up to three attempts. A timeout, a status other than OK or a stored count of 0 leads
			// to another attempt.
			for (i=0; i<3; i++)
			{
				readEvent.Reset();
				cw.StartParameterReadJob(descriptors, ParameterJobControl.Init);
				bool waitResult = false;
				if (isVLdialup == true)
				{
					waitResult = readEvent.WaitOne(90000, false);
				}
				else
				{
					waitResult = readEvent.WaitOne(60000, false);
				}
				if (waitResult == true)
				{ 		 
					if (parameterJobStatus == ParameterJobStatus.OK)
					{
						// With a positive 225M16, the digital mask, sampling rate, device id and
						// line frequency are stored before the validity poll starts. A count of 0
						// reports Error and the read is repeated.
						n	= int.Parse((string)parameterTable["225M16"]);
						if (n > 0)
						{
							usedDigitalChannels = int.Parse((string)parameterTable["225M14"]);
							comtrade.AddSamplingRate(int.Parse((string)parameterTable["225M15"]));

							comtrade.DeviceID			= (string)parameterTable["225M18"];
							comtrade.LineFrequency		= double.Parse((string)parameterTable["225M19"]);

							readTransferDataValidParameter();
							break;
						}
						else
						{
							sendStatus(DRJobStatus.Error);
						}
					}
				}
			}
			// When three attempts pass without a break, Error is reported, in addition to any
			// per-attempt Error above.
			if (i >= 3)
			{
				sendStatus(DRJobStatus.Error);
			}
		}

		/// <summary>
		/// Adds digital channels first, then analog ones, numbering each kind from 1 in bit order.
		/// Example: a digital mask of 5 (bits 0 and 2) adds channels 1 and 2 named by 225M40 and
		/// 225M42. Analog bit i takes its name from 225M(60+i) and its multiplier from 225M(80+i).
		/// </summary>
		private void defineChannels()
		{
			int						i, j, n		= 1;
			int						analogIndex		= 0;
			int						digitalIndex	= 0;
			j		= 0;
			for(i=40; i<56; i++)
			{
				if ((usedDigitalChannels & n) != 0)
				{
					DigitalChannel		chan			= new DigitalChannel();
					chan.ChannelID						= (string)parameterTable["225M" + i];
					chan.ChannelNumber					= digitalIndex + 1;
					comtrade.AddChannel(chan);
					digitalIndex++;
				}
				n <<= 1;
			}

			// A set bit i in 225M100 gives analog channel i the unit A; a clear bit gives kV.
			int						unitMask			= int.Parse((string)parameterTable["225M100"]);

			n				= 1;
			for(i=0; i<16; i++)
			{
				if ((header.UsedAnalogChannels & n) != 0)
				{
					AnalogChannel		chan			= new AnalogChannel();
					j									= 60 + i;
					chan.ChannelID						= (string)parameterTable["225M" + j];
					chan.ChannelNumber					= analogIndex + 1;
					j									= 80 + i;
					string str							= (string)parameterTable["225M" + j];
					double multiplier;
					// If the first parse throws, a "." found after the first character is replaced
					// by ",", otherwise "," by ".". The string is then parsed again, and a second
					// failure propagates.
					try
					{
						multiplier						= double.Parse(str);
					}
					catch (Exception)
					{
						if (str.IndexOf(".") > 0)
							str = str.Replace(".", ",");
						else
							str = str.Replace(",", ".");
					}
					multiplier						= double.Parse(str);
					// The configured multiplier is treated as an RMS value scaled by 1000.
					// Multiplying by √2/SCALING_FACTOR gives a peak factor. Example: 1000 becomes
					// about 1.4142.
					chan.ChannelMultiplier				= multiplier*Math.Sqrt(2)/SCALING_FACTOR;
				
					if ((unitMask & n) != 0)
					{
						chan.Unit			= "A";	
					}
					else
					{
						chan.Unit			= "kV";		
					}
				
					comtrade.AddChannel(chan);	
					analogIndex++;
				}
				n <<= 1;
			}	
		}

		/// <summary>
		/// Ready callback for read jobs. It stores the status, copies each returned name and value
		/// into parameterTable, adding or overwriting, and reports Error on failure. It sets
		/// readEvent in both cases so the waiting method wakes.
		/// </summary>
		private void defineParameters(ParameterJobStatus status, PCMParameterDescription[] data)
		{
			parameterJobStatus		= status;
			if (status == ParameterJobStatus.OK)
			{
				for(int i=0; i<data.Length;i++)
				{
					if(parameterTable.ContainsKey(data[i].Name) == false)
						parameterTable.Add(data[i].Name, data[i].Value);
					else
						parameterTable[data[i].Name]	= data[i].Value;
				}
			}
			else
			{
				sendStatus(DRJobStatus.Error);
			}
			readEvent.Set();
		}
		
		/// <summary>
		/// Ready callback for unLockData's write: records the status and wakes the waiter.
		/// </summary>
		protected void parameterTransferReady(ParameterJobStatus status, PCMParameterDescription[] data)
		{
			parameterJobStatus		= status;
			writeEvent.Set();
		}

		/// <summary>
		/// Progress callback. Only Failed is reported here; other outcomes are handled in the ready
		/// callback.
		/// </summary>
		private void parameterStatus(ParameterJobStatus status, PCMParameterDescription[] data, int index, int total)
		{
			if (status == ParameterJobStatus.Failed)
			{
				sendStatus(DRJobStatus.Error);
			}
		}
	
		/// <summary>
		/// Reads 225M3 and 225M16 and passes the replies to remoteTriggeringCheckReady on the
		/// calling thread. A timeout reports Error.
		/// </summary>
		public virtual void remoteTriggering()
		{
			PCMParameterDescription[]		descriptors		= new PCMParameterDescription[2];

			descriptors[0]	= new PCMParameterDescription("225M3");
			descriptors[1]	= new PCMParameterDescription("225M16");
			cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(base.readReady);
			cw.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(base.readStatusReady);
			singleShotEvent.Reset();

			bool isVLdialup = false;
			try
			{
				isVLdialup = IsParentVLDialup(state.NavigatorStructureObject);
			}
			catch {}


			cw.RetryCount	= 5;
			cw.RetryDelay	= 2000;

			if (isVLdialup)
			{
				cw.RetryCount = 9;
				cw.RetryDelay = 10000;
			}

			cw.StartParameterReadJob( descriptors, ParameterJobControl.Init );
			bool waitResult							= false;
			if (isVLdialup == true)
			{
				waitResult = singleShotEvent.WaitOne( 90000, false );
			}
			else
			{
				waitResult = singleShotEvent.WaitOne( 10000, false );
			}
			if( waitResult )
			{
				remoteTriggeringCheckReady(jobStatus, jobDesc);
			}
			else
			{
				sendStatus(DRJobStatus.Error);
			}
		}
	
		/// <summary>
		/// data[0] and data[1] follow the request order, 225M3 then 225M16. The trigger write 225M1
		/// = 1 is sent only when the second value is below the first, for example 3 &lt; 5;
		/// otherwise OutOfSetting is reported.
		/// </summary>
		protected virtual  void remoteTriggeringCheckReady(ParameterJobStatus status, PCMParameterDescription[] data)
		{
			if (status == ParameterJobStatus.OK)
			{
				int						maxRecordings		= int.Parse((string)data[0].Value);
				int						storedRecordings	= int.Parse((string)data[1].Value);
				if (storedRecordings < maxRecordings)
				{

					PCMParameterDescription[]		descriptors		= new PCMParameterDescription[1];
					descriptors[0]	= new PCMParameterDescription("225M1","1");
					cw.PCMParameterJobReadyEventHandler			= new PCMParameterJobReadyEvent(base.readReady);
					cw.PCMParameterJobStatusEventHandler		= new PCMParameterJobStatusEvent(base.readStatusReady);

					bool isVLdialup = false;
					try
					{
						isVLdialup = IsParentVLDialup(state.NavigatorStructureObject);
					}
					catch {}


					cw.RetryCount							= 5;
					cw.RetryDelay							= 2000;

					if (isVLdialup)
					{
						cw.RetryCount = 9;
						cw.RetryDelay = 10000;
					}

					singleShotEvent.Reset();
			
					cw.StartParameterWriteJob( descriptors, ParameterJobControl.Init );
					bool waitResult									= false;
					if (isVLdialup == true)
					{
						waitResult = singleShotEvent.WaitOne( 90000, false );
					}
					else
					{
						waitResult = singleShotEvent.WaitOne( 10000, false );
					}
					if( waitResult )
					{
						remoteTriggeringReady(jobStatus, jobDesc);
					}
					else
					{
						sendStatus(DRJobStatus.Error);
					}
				}
				else
				{
					sendStatus(DRJobStatus.OutOfSetting);
				}
			}
			else
			{
				sendStatus(DRJobStatus.Error);
			}
		}
		
		/// <summary>
		/// Turns the result of the trigger write into an OK or Error status for the caller.
		/// </summary>
		protected virtual  void remoteTriggeringReady(ParameterJobStatus status, PCMParameterDescription[] data)
		{
			if (status == ParameterJobStatus.OK)
			{
				sendStatus(DRJobStatus.OK);

			}
			else
			{
				sendStatus(DRJobStatus.Error);
			}
		}

		/// <summary>
		/// Walks up to the first node of type dsot, starting with the node itself and stopping at a
		/// project node. Returns null when the walk ends on another type, when selectedNso is null,
		/// or on any exception. Asking for Project returns the project node.
		/// </summary>
		private IPCMNavigatorStructureObject GetParentNso(IPCMNavigatorStructureObject selectedNso, DataStructureObjectType dsot)
		{
			IPCMNavigatorStructureObject	n = selectedNso;
			
			try 
			{
				while(n != null && n.Dso.DataStructureObjectType != DataStructureObjectType.Project && n.Dso.DataStructureObjectType != dsot) 
				{
					n = n.GetParent();
				}

				if (n.Dso.DataStructureObjectType != dsot)
				{
					n = null;
				}
			} 
			catch 
			{
				n = null;
			}
			return n;
		}
	}
}
