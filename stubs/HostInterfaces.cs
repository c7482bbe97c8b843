// Stand-in for the host framework's object interfaces: the navigator tree that the host hands to
// the connector, the object data behind each node, the kernel, the user management and a tool.
// Only the members the connector calls.

namespace DRAVEVIO.PCM.PCMInterfaces
{
	using DRAVEVIO.PCM.Data.EnumTypes;

	/// <summary>
	/// A node of the host's navigator tree.
	/// </summary>
	public interface IPCMNavigatorStructureObject
	{
		/// <summary>
		/// The object data behind the node.
		/// </summary>
		IPCMDataStructureObject Dso { get; }

		/// <summary>
		/// The host kernel that serves the tool descriptors.
		/// </summary>
		IPCMKernel Kernel { get; }

		/// <summary>
		/// The name the node shows.
		/// </summary>
		string Caption { get; }

		/// <summary>
		/// The node above this one, or null at the top.
		/// </summary>
		IPCMNavigatorStructureObject GetParent();
	}

	/// <summary>
	/// The object data behind a navigator node: its type and its properties.
	/// </summary>
	public interface IPCMDataStructureObject
	{
		/// <summary>
		/// The kind of object.
		/// </summary>
		DataStructureObjectType DataStructureObjectType { get; }

		/// <summary>
		/// True if the object holds the named property.
		/// </summary>
		bool HasProperty(string name);

		/// <summary>
		/// The value of the named property.
		/// </summary>
		object GetPropertyValue(string name);
	}

	/// <summary>
	/// The host kernel.
	/// </summary>
	public interface IPCMKernel
	{
		/// <summary>
		/// The tool registered under the name, or null.
		/// </summary>
		object GetToolDescriptorInstance(string name);
	}

	/// <summary>
	/// The host's user management.
	/// </summary>
	public interface IPCMUserManagement
	{
		/// <summary>
		/// The name of the user logged in.
		/// </summary>
		string GetUserName();
	}

	/// <summary>
	/// A tool of the host.
	/// </summary>
	public interface IPCMTool
	{
		/// <summary>
		/// The tool's name.
		/// </summary>
		string Name { get; }
	}
}
