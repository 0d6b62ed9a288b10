// Stand-in for Unity Ads ShowOptions: only the result callback the game sets.
using System;

namespace UnityEngine.Advertisements
{
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }
}
