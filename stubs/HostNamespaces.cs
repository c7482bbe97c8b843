// Stand-in for the host framework: the namespaces that DRDispatcherMEDREC16.cs imports but from
// which it uses no type. They are declared empty, so that its using directives resolve.

namespace DRAVEVIO.PCM.Data.DataObjectLayer { }
namespace DRAVEVIO.PCM.Data.DataObjectLayer.Interface { }
namespace DRAVEVIO.PCM.ProjectDataServer { }
namespace DRAVEVIO.PCM.ProjectDataServer.Interface { }
namespace DRAVEVIO.PCM.Navigator { }
namespace DRAVEVIO.PCM.Navigator.Services.DataAccess { }
namespace DRAVEVIO.PCM.PCMInterfaces.Navigator { }
namespace DRAVEVIO.PCM.Utility.Logger { }
namespace DRAVEVIO.PCM.Utility.Objects { }
