// Stand-in for the host framework's navigator objects, kernel and user management: plain classes
// that a test or the example fills to build the tree the host would hand to the connector.

namespace DRAVEVIO.PCM.PCMInterfaces
{
	using System.Collections;
	using DRAVEVIO.PCM.Data.EnumTypes;

	/// <summary>
	/// A node of the navigator tree.
	/// </summary>
	public class NavigatorStructureObject : IPCMNavigatorStructureObject
	{
		private string							caption;
		private IPCMDataStructureObject			dso;
		private IPCMKernel						kernel;
		private IPCMNavigatorStructureObject	parent;

		/// <summary>
		/// A node with its caption, object data, kernel and parent (null at the top).
		/// </summary>
		public NavigatorStructureObject(string caption, IPCMDataStructureObject dso, IPCMKernel kernel, IPCMNavigatorStructureObject parent)
		{
			this.caption	= caption;
			this.dso		= dso;
			this.kernel		= kernel;
			this.parent		= parent;
		}

		/// <summary>
		/// The object data behind the node.
		/// </summary>
		public IPCMDataStructureObject Dso
		{
			get
			{
				return dso;
			}
		}

		/// <summary>
		/// The host kernel.
		/// </summary>
		public IPCMKernel Kernel
		{
			get
			{
				return kernel;
			}
		}

		/// <summary>
		/// The name the node shows.
		/// </summary>
		public string Caption
		{
			get
			{
				return caption;
			}
		}

		/// <summary>
		/// The node above this one, or null at the top.
		/// </summary>
		public IPCMNavigatorStructureObject GetParent()
		{
			return parent;
		}
	}

	/// <summary>
	/// Object data: a type and named properties.
	/// </summary>
	public class DataStructureObject : IPCMDataStructureObject
	{
		private DataStructureObjectType			type;
		private Hashtable						properties		= new Hashtable();

		/// <summary>
		/// Object data of the given type, with no properties.
		/// </summary>
		public DataStructureObject(DataStructureObjectType type)
		{
			this.type = type;
		}

		/// <summary>
		/// The kind of object.
		/// </summary>
		public DataStructureObjectType DataStructureObjectType
		{
			get
			{
				return type;
			}
		}

		/// <summary>
		/// Sets the named property.
		/// </summary>
		public void SetPropertyValue(string name, object value)
		{
			properties[name] = value;
		}

		/// <summary>
		/// True if the object holds the named property.
		/// </summary>
		public bool HasProperty(string name)
		{
			return properties.ContainsKey(name);
		}

		/// <summary>
		/// The value of the named property, or null.
		/// </summary>
		public object GetPropertyValue(string name)
		{
			return properties[name];
		}
	}

	/// <summary>
	/// A kernel that serves the tools registered with it by name.
	/// </summary>
	public class Kernel : IPCMKernel
	{
		private Hashtable						tools			= new Hashtable();

		/// <summary>
		/// Registers a tool under a name, such as the user management under "UMS".
		/// </summary>
		public void AddToolDescriptorInstance(string name, object tool)
		{
			tools[name] = tool;
		}

		/// <summary>
		/// The tool registered under the name, or null.
		/// </summary>
		public object GetToolDescriptorInstance(string name)
		{
			return tools[name];
		}
	}

	/// <summary>
	/// User management with one user logged in.
	/// </summary>
	public class UserManagement : IPCMUserManagement
	{
		private string							userName;

		/// <summary>
		/// User management with the named user logged in.
		/// </summary>
		public UserManagement(string userName)
		{
			this.userName = userName;
		}

		/// <summary>
		/// The name of the user logged in.
		/// </summary>
		public string GetUserName()
		{
			return userName;
		}
	}
}
