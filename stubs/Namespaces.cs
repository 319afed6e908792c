// Stand-in: namespaces of the game's framework libraries that the sources import but call nothing
// from. They are declared empty so that the using lines resolve.
namespace BS_GameCommon.Utils { }
namespace SRFramework.Client { }
namespace SRFramework.MsgCenter { }
namespace ServerMsg.Diy { }
namespace BS.PubStruct.Learning { }
namespace BS.PubStruct.Util { }
namespace BS.PubStruct.DataCache { }
