// Stand-ins for namespaces the scripts only name (MasterAudio, an HTTP library, Prime31's REST kit):
// one empty type each.
namespace DarkTonic.MasterAudio { public class MasterAudio { } }
namespace HTTP { public class Request { } }
namespace P31RestKit { public class P31Rest { } }
