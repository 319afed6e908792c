// Stand-in for the game's framework (SRFramework): shared singletons and the data center that holds
// the game's shared collections.
using BS_GameCommon.DataBind;
using System;
using System.Collections.Generic;

namespace SRFramework
{
    public class SRSingleton<T> where T : new()
    {
        public static T Instance { get; } = new T();
    }
}

namespace SRFramework.DataCenter
{
    public class DataCenterServer
    {
        readonly Dictionary<(Type, string), object> collections = new Dictionary<(Type, string), object>();

        /// <summary>
        /// The one shared collection for the type and key (null is a key too), empty at first.
        /// </summary>
        public ObservableCollection<T> GetCollectionData<T>(string key)
        {
            if (!collections.TryGetValue((typeof(T), key), out var collection))
            {
                collections[(typeof(T), key)] = collection = new ObservableCollection<T>();
            }
            return (ObservableCollection<T>)collection;
        }
    }
}
