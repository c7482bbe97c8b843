/*
 * Lists the job kinds as an enum numbered from zero in declaration order.
 */
namespace DRAVEVIO.PCM.DRCON
{
    internal enum DRJobType
    {
        ManualTrig,
        ClearLeds,
        DeleteRecordings,
        DeleteRecordingsNext,
        UploadRecordings,
        UploadRecordingNext,
        /// <summary>
        /// This is value 6, and inserting or reordering members shifts the values that follow.
        /// </summary>
        DeleteOldestContinueUpload,
    }
}
