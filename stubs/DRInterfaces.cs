// Stand-in for the host framework's disturbance-recorder interface: what the host calls on a
// connector and the events it subscribes to.

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces
{
	using System.Collections;
	using System.Data;
	using DRAVEVIO.PCM.PCMInterfaces;

	/// <summary>
	/// Raised when a manual trigger has finished on the selected object.
	/// </summary>
	public delegate void ExecuteManualTrigHandler(IPCMNavigatorStructureObject nsoSelectedObject);

	/// <summary>
	/// Raised when the LEDs of the selected object are cleared.
	/// </summary>
	public delegate void ClearLEDsHandler(IPCMNavigatorStructureObject nsoSelectedObject);

	/// <summary>
	/// Raised when recordings of the selected object are deleted.
	/// </summary>
	public delegate void DeleteRecordingHandler(IPCMNavigatorStructureObject nsoSelectedObject);

	/// <summary>
	/// Raised when a recording of the selected object is uploaded.
	/// </summary>
	public delegate void UploadIEDRecordingHandler(IPCMNavigatorStructureObject nsoSelectedObject, string recordId);

	/// <summary>
	/// A disturbance-recorder connector as the host calls it.
	/// </summary>
	public interface IPCMDRDispatcher
	{
		/// <summary>
		/// Raised when a manual trigger has finished.
		/// </summary>
		event ExecuteManualTrigHandler OnExecuteManualTrig;

		/// <summary>
		/// Raised when the LEDs are cleared.
		/// </summary>
		event ClearLEDsHandler onClearLEDs;

		/// <summary>
		/// Raised when recordings are deleted.
		/// </summary>
		event DeleteRecordingHandler onDeleteRecording;

		/// <summary>
		/// Raised when a recording is uploaded.
		/// </summary>
		event UploadIEDRecordingHandler onUploadIEDRecording;

		/// <summary>
		/// Prepares the connection to the selected object.
		/// </summary>
		void InitializeDRConn(IPCMNavigatorStructureObject nso);

		/// <summary>
		/// True if the number of recordings can be read.
		/// </summary>
		bool IsNumberOfRecordingsAvailable(IPCMNavigatorStructureObject nsoSelectedObject);

		/// <summary>
		/// The number of stored recordings.
		/// </summary>
		int GetNumberOfRecordings(IPCMNavigatorStructureObject nsoSelectedObject, ref bool boolPossiblyMore);

		/// <summary>
		/// A table of the stored recordings.
		/// </summary>
		DataTable GetAvailableRecordingsData(IPCMNavigatorStructureObject nsoSelectedObject);

		/// <summary>
		/// True if a manual trigger can be sent.
		/// </summary>
		bool IsExecuteManualTrigPossible(IPCMNavigatorStructureObject nsoSelectedObject);

		/// <summary>
		/// Sends a manual trigger.
		/// </summary>
		void ExecuteManualTrig(IPCMNavigatorStructureObject nsoSelectedObject);

		/// <summary>
		/// True if the LEDs can be cleared.
		/// </summary>
		bool IsClearLEDsPossible(IPCMNavigatorStructureObject nsoSelectedObject);

		/// <summary>
		/// Clears the LEDs.
		/// </summary>
		void ClearLEDs(IPCMNavigatorStructureObject nsoSelectedObject);

		/// <summary>
		/// True if chosen recordings can be uploaded.
		/// </summary>
		bool IsUploadIEDRecordingSubsetPossible(IPCMNavigatorStructureObject nsoSelectedObject);

		/// <summary>
		/// Uploads all recordings to the path.
		/// </summary>
		void UploadIEDRecordings(IPCMNavigatorStructureObject nsoSelectedObject, string strSavePath);

		/// <summary>
		/// Uploads the listed recordings to the path.
		/// </summary>
		void UploadIEDRecordings(IPCMNavigatorStructureObject nsoSelectedObject, ArrayList alRecordingIds, string strSavePath);

		/// <summary>
		/// True if chosen recordings can be deleted.
		/// </summary>
		bool IsDeleteRecordingSubsetPossible(IPCMNavigatorStructureObject nsoSelectedObject);

		/// <summary>
		/// Deletes all recordings.
		/// </summary>
		void DeleteRecordings(IPCMNavigatorStructureObject nsoSelectedObject);

		/// <summary>
		/// Deletes the listed recordings.
		/// </summary>
		void DeleteRecordings(IPCMNavigatorStructureObject nsoSelectedObject, ArrayList alRecordingIds);

		/// <summary>
		/// True if the recorder keeps a map file.
		/// </summary>
		bool IsMapFileAvailable(IPCMNavigatorStructureObject nsoSelectedObject);

		/// <summary>
		/// The map file as an XML string, or null.
		/// </summary>
		string GetMapFile(IPCMNavigatorStructureObject nsoSelectedObject);
	}
}
