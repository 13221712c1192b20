// Stand-in for the LDM Bridge library (namespace LDM.Bridge), which keeps a local cache of the LDM program images
// (coupons and patient education) downloaded from LDM's servers; neither can be had here. The stand-in keeps the
// cache folder as the library does (one folder per format under CachePath): a request creates it and, with refresh,
// empties it of earlier downloads; there is no server to download from, so the folder stays empty.
using System;
using System.IO;
using System.Net;

namespace LDM.Bridge
{
    public class BridgeCache
    {
        public IWebProxy WebProxy { get; set; }
        public string CachePath { get; set; }
        public string Format { get; set; }

        /// <summary>The folder of the format's images.</summary>
        public string FormatFolder { get { return Path.Combine(CachePath, Format ?? string.Empty); } }

        /// <summary>When the cache was last refreshed (null before the first request).</summary>
        public DateTime? LastRefreshed { get; set; }
    }

    public class BridgeService
    {
        private readonly BridgeCache cache;

        public BridgeService(BridgeCache cache)
        {
            this.cache = cache ?? throw new ArgumentNullException(nameof(cache));
        }

        public IWebProxy WebProxy { get; set; }

        /// <summary>
        /// Brings the image cache up to date for the given programs (all when null): creates the format's folder and,
        /// with <paramref name="refresh"/>, removes the images downloaded before.
        /// </summary>
        public void ProcessCacheImagesRequest(bool refresh, string[] programIds)
        {
            string folder = cache.FormatFolder;
            Directory.CreateDirectory(folder);
            if (refresh)
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    if (programIds == null || Array.Exists(programIds, id => Path.GetFileName(file).StartsWith(id + "_", StringComparison.OrdinalIgnoreCase)))
                        File.Delete(file);
                }
            }
            cache.LastRefreshed = DateTime.Now;
        }
    }
}
