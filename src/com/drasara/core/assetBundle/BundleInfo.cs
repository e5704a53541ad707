namespace com.drasara.core.assetBundle
{
    /// <summary>
    /// Island art bundle from "island_bundle_data" of the defaults file. A bundle is a folder with
    /// one image per asset (&lt;asset name&gt;.png); a resource bundle ships with the game and is
    /// read where it is, any other is copied into the cache first.
    /// </summary>
    public class BundleInfo
    {
        public readonly string url;
        public readonly int version;
        public readonly bool isResource;

        public BundleInfo(string bundleUrl, int bundleVersion, bool isResource)
        {
            url = bundleUrl;
            version = bundleVersion;
            this.isResource = isResource;
        }
    }
}
