// Namespaces of the transcoding engine (RecodeCore) that the code imports but whose types it
// does not use; the engine stand-in has no types in them, so they are declared here to let the
// using directives resolve.
namespace Ellemex.Recode.Recorder { }
namespace Ellemex.Recode.Settings { }
namespace Ellemex.Recode.DeviceControl { }
namespace Ellemex.Recode.DomainModel { }
namespace Ellemex.Recode.Controlling { }
namespace Ellemex.Recode.MediaSourceManager { }
namespace Ellemex.Recode.MediaSourceManager.CacheHelper { }
namespace Ellemex.Recode.Messages { }
namespace Ellemex.Recode.SystemManager { }
namespace Ellemex.Recode.Interfaces.NmtDataModel { }
namespace Ellemex.Recode.JobManager.DeviceProfiles { }
namespace Ellemex.Utilities { }

// Namespaces of this program that the code imports but that hold no types the code uses.
namespace Ellemex.Recode.Encoding.Interfaces { }
namespace Ellemex.Recode.Encoding.PTT.MediaSource.Implementation { }
namespace Ellemex.Recode.ViewModels.ImportRedesign { }
