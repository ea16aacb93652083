namespace Cars.IO.Utils
{
    /// <summary>
    /// The file helpers of IO.Utils.IOUtils, for code that imports Cars.IO.Utils.
    /// </summary>
    public class IOUtils : global::IO.Utils.IOUtils
    {
    }
}

namespace Cars.ConvoyCommon.Scripts.IO.Utils
{
    /// <summary>
    /// The file helpers of IO.Utils.IOUtils, for code that imports Cars.ConvoyCommon.Scripts.IO.Utils.
    /// </summary>
    public class IOUtils : global::IO.Utils.IOUtils
    {
    }
}
