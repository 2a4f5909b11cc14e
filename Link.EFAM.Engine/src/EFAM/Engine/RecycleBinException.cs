using System;

namespace Link.EFAM.Engine
{
    /// <summary>
    /// A recycle bin item could not be restored or deleted.
    /// </summary>
    public class RecycleBinException : Exception
    {
        public RecycleBinException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
