// Stand-in for the host framework's communication wrapper. It reaches no device over a link: a
// session opens the MEDREC16 relay stand-in whose folder the selected object names in its
// "RelayFolder" property. Each job runs on a thread of its own and reports through the handlers
// set when it started: the status handler with the final status, then the ready handler.

namespace DRAVEVIO.PCM.Communication
{
	using System;
	using System.Threading;
	using DRAVEVIO.PCM.PCMInterfaces;
	using DRAVEVIO.PCM.PCMInterfaces.Communication;

	/// <summary>
	/// Runs parameter and file jobs on the relay of the open session.
	/// </summary>
	public class PCMCommunicationWrapper
	{
		/// <summary>
		/// The property of the selected object's data that names the relay's folder.
		/// </summary>
		public const string RELAY_FOLDER_PROPERTY = "RelayFolder";

		private Medrec16Relay					relay									= null;
		private int								retryCount								= 0;
		private int								retryDelay								= 0;
		private PCMParameterJobReadyEvent		parameterJobReadyEventHandler			= null;
		private PCMParameterJobStatusEvent		parameterJobStatusEventHandler			= null;
		private PCMFileJobReadyEvent			fileJobReadyEventHandler				= null;
		private PCMFileJobStatusEvent			fileJobStatusEventHandler				= null;

		/// <summary>
		/// Opens a session on the relay of the selected object; the host address is not used.
		/// </summary>
		public void BeginSession(IPCMNavigatorStructureObject nso, string host, string client, string user)
		{
			relay = new Medrec16Relay((string)nso.Dso.GetPropertyValue(RELAY_FOLDER_PROPERTY));
		}

		/// <summary>
		/// Closes the session; a job started after it fails.
		/// </summary>
		public void EndSession()
		{
			relay = null;
		}

		/// <summary>
		/// How often a link would retry a job; a folder needs no retry.
		/// </summary>
		public int RetryCount
		{
			get
			{
				return retryCount;
			}
			set
			{
				retryCount = value;
			}
		}

		/// <summary>
		/// The pause in ms between retries; a folder needs no retry.
		/// </summary>
		public int RetryDelay
		{
			get
			{
				return retryDelay;
			}
			set
			{
				retryDelay = value;
			}
		}

		/// <summary>
		/// Called when a parameter job is done.
		/// </summary>
		public PCMParameterJobReadyEvent PCMParameterJobReadyEventHandler
		{
			get
			{
				return parameterJobReadyEventHandler;
			}
			set
			{
				parameterJobReadyEventHandler = value;
			}
		}

		/// <summary>
		/// Called with the status of a parameter job.
		/// </summary>
		public PCMParameterJobStatusEvent PCMParameterJobStatusEventHandler
		{
			get
			{
				return parameterJobStatusEventHandler;
			}
			set
			{
				parameterJobStatusEventHandler = value;
			}
		}

		/// <summary>
		/// Called when a file job is done.
		/// </summary>
		public PCMFileJobReadyEvent PCMFileJobReadyEventHandler
		{
			get
			{
				return fileJobReadyEventHandler;
			}
			set
			{
				fileJobReadyEventHandler = value;
			}
		}

		/// <summary>
		/// Called with the status of a file job.
		/// </summary>
		public PCMFileJobStatusEvent PCMFileJobStatusEventHandler
		{
			get
			{
				return fileJobStatusEventHandler;
			}
			set
			{
				fileJobStatusEventHandler = value;
			}
		}

		/// <summary>
		/// Reads the parameters' values from the relay.
		/// </summary>
		public void StartParameterReadJob(PCMParameterDescription[] descriptors, ParameterJobControl control)
		{
			new Job(this, descriptors, false).Start();
		}

		/// <summary>
		/// Writes the parameters' values to the relay, in order.
		/// </summary>
		public void StartParameterWriteJob(PCMParameterDescription[] descriptors, ParameterJobControl control)
		{
			new Job(this, descriptors, true).Start();
		}

		/// <summary>
		/// Reads a file from the relay, cut to the given bytes where more than 0.
		/// </summary>
		public void StartFileReadJob(PCMFileDescription fd, int bytes)
		{
			new Job(this, fd, bytes).Start();
		}

		/// <summary>
		/// One job with the relay and the handlers of the moment it started.
		/// </summary>
		private class Job
		{
			private Medrec16Relay					relay;
			private PCMParameterDescription[]		descriptors;
			private bool							write;
			private PCMFileDescription				fd;
			private int								bytes;
			private PCMParameterJobReadyEvent		parameterReady;
			private PCMParameterJobStatusEvent		parameterStatus;
			private PCMFileJobReadyEvent			fileReady;
			private PCMFileJobStatusEvent			fileStatus;

			public Job(PCMCommunicationWrapper cw, PCMParameterDescription[] descriptors, bool write)
			{
				this.relay				= cw.relay;
				this.descriptors		= descriptors;
				this.write				= write;
				this.parameterReady		= cw.parameterJobReadyEventHandler;
				this.parameterStatus	= cw.parameterJobStatusEventHandler;
			}

			public Job(PCMCommunicationWrapper cw, PCMFileDescription fd, int bytes)
			{
				this.relay				= cw.relay;
				this.fd					= fd;
				this.bytes				= bytes;
				this.fileReady			= cw.fileJobReadyEventHandler;
				this.fileStatus			= cw.fileJobStatusEventHandler;
			}

			public void Start()
			{
				if (fd == null)
					new Thread(new ThreadStart(RunParameterJob)).Start();
				else
					new Thread(new ThreadStart(RunFileJob)).Start();
			}

			private void RunParameterJob()
			{
				ParameterJobStatus		status		= ParameterJobStatus.OK;

				try
				{
					for (int i = 0; i < descriptors.Length; i++)
					{
						if (write)
							relay.WriteParameter(descriptors[i].Name, descriptors[i].Value);
						else
							descriptors[i].Value = relay.ReadParameter(descriptors[i].Name);
					}
				}
				catch (Exception)
				{
					status = ParameterJobStatus.Failed;
				}
				if (parameterStatus != null)
					parameterStatus(status, descriptors, descriptors.Length, descriptors.Length);
				if (parameterReady != null)
					parameterReady(status == ParameterJobStatus.OK ? ParameterJobStatus.OK : ParameterJobStatus.Error, descriptors);
			}

			private void RunFileJob()
			{
				FileJobStatus			status		= FileJobStatus.OK;

				try
				{
					fd.Bytes = relay.ReadFile(fd.Name, bytes);
				}
				catch (Exception)
				{
					status = FileJobStatus.Error;
				}
				if (fileStatus != null)
					fileStatus(status);
				if (fileReady != null)
					fileReady(status, fd);
			}
		}
	}
}
