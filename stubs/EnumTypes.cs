// Stand-in for the host framework's enumerations of object types and connection types.

namespace DRAVEVIO.PCM.Data.EnumTypes
{
	/// <summary>
	/// Kinds of navigator objects. A relay's IED is of type 210, which the connector casts.
	/// </summary>
	public enum DataStructureObjectType
	{
		RootObj,
		Project,
		Station,
		VCD,
	}

	/// <summary>
	/// Kinds of connection a VCD or an IED uses.
	/// </summary>
	public enum Connection
	{
		Dialup,
		VLDialUp,
	}
}
