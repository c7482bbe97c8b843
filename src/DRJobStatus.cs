namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// How a disturbance-recorder job ended. SUCCESSFUL is another name of OK.
	/// </summary>
	public enum DRJobStatus
	{
		OK,
		SUCCESSFUL = OK,
		Error,
		OutOfSetting,
	}

	/// <summary>
	/// Called when a job is done.
	/// </summary>
	public delegate void PCMDRJobReadyEvent(DRJobStatus status);

	/// <summary>
	/// Called with the status of a job.
	/// </summary>
	public delegate void PCMDRJobStatusEvent(DRJobStatus status);
}
