// Stand-in for the host framework's communication types: parameter and file descriptions, job
// statuses and the handlers a communication job reports through.

namespace DRAVEVIO.PCM.PCMInterfaces.Communication
{
	/// <summary>
	/// How a parameter job starts.
	/// </summary>
	public enum ParameterJobControl
	{
		Init,
		Abort,
	}

	/// <summary>
	/// The status of a parameter job. JobOK and JobError are other names of OK and Error.
	/// </summary>
	public enum ParameterJobStatus
	{
		OK,
		JobOK = OK,
		Error,
		JobError = Error,
		Failed,
	}

	/// <summary>
	/// The status of a file job.
	/// </summary>
	public enum FileJobStatus
	{
		OK,
		Error,
	}

	/// <summary>
	/// Kinds of device files.
	/// </summary>
	public enum FileType
	{
		MEDREC16_File,
	}

	/// <summary>
	/// Called when a parameter job is done, with the parameters in the order asked.
	/// </summary>
	public delegate void PCMParameterJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] data);

	/// <summary>
	/// Called with the status of a parameter job.
	/// </summary>
	public delegate void PCMParameterJobStatusEvent(ParameterJobStatus status, PCMParameterDescription[] data, int index, int total);

	/// <summary>
	/// Called when a file job is done, with the file read.
	/// </summary>
	public delegate void PCMFileJobReadyEvent(FileJobStatus status, PCMFileDescription fd);

	/// <summary>
	/// Called with the status of a file job.
	/// </summary>
	public delegate void PCMFileJobStatusEvent(FileJobStatus status);

	/// <summary>
	/// A device parameter: its name and its value as text.
	/// </summary>
	public class PCMParameterDescription
	{
		private string		name;
		private string		value;

		/// <summary>
		/// A parameter to read.
		/// </summary>
		public PCMParameterDescription(string name) : this(name, null)
		{
		}

		/// <summary>
		/// A parameter to write with its value.
		/// </summary>
		public PCMParameterDescription(string name, string value)
		{
			this.name	= name;
			this.value	= value;
		}

		/// <summary>
		/// The parameter's name.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// The parameter's value; a read job fills it.
		/// </summary>
		public string Value
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value;
			}
		}
	}

	/// <summary>
	/// A device file: its name and, once read, its bytes.
	/// </summary>
	public class PCMFileDescription
	{
		private string		name;
		private byte[]		bytes		= new byte[0];

		/// <summary>
		/// A file to read.
		/// </summary>
		public PCMFileDescription(FileType type, string name)
		{
			this.name	= name;
		}

		/// <summary>
		/// A file to read, of which the caller expects the given number of bytes; the read job
		/// is told that number too.
		/// </summary>
		public PCMFileDescription(FileType type, string name, int bytes) : this(type, name)
		{
		}

		/// <summary>
		/// The file's name on the device.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// The file's bytes; a read job fills them.
		/// </summary>
		public byte[] Bytes
		{
			get
			{
				return bytes;
			}
			set
			{
				bytes = value;
			}
		}
	}
}
