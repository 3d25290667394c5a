// Stand-in for PlatformSupport.Collections.ObjectModel (shipped with the BestHTTP library): the
// dictionary that holds a socket connection's extra query parameters. No change events are needed.
using System.Collections.Generic;

namespace PlatformSupport.Collections.ObjectModel
{
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue> { }
}
