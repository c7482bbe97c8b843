using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// What a job of a disturbance-recorder dispatcher works with: the communication wrapper
	/// and the selected object.
	/// </summary>
	public class DRState
	{
		private PCMCommunicationWrapper			communicationWrapper		= null;
		private IPCMNavigatorStructureObject	navigatorStructureObject	= null;

		/// <summary>
		/// The wrapper that reaches the relay.
		/// </summary>
		public PCMCommunicationWrapper CommunicationWrapper
		{
			get
			{
				return communicationWrapper;
			}
			set
			{
				communicationWrapper = value;
			}
		}

		/// <summary>
		/// The object selected in the host.
		/// </summary>
		public IPCMNavigatorStructureObject NavigatorStructureObject
		{
			get
			{
				return navigatorStructureObject;
			}
			set
			{
				navigatorStructureObject = value;
			}
		}
	}
}
