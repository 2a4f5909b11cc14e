/*
 * Declares what a user-mode operator of the filter must offer: four settings that can be read and
 * changed, the adapter it works with, and calls to connect to and disconnect from the filter, hand
 * it path lists and activate it.
 */
using System;

namespace Link.EFAM.Core
{
    /// <summary>
    /// The user-mode operator of the file access filter driver.
    /// </summary>
    public interface IFacFilterOperator
    {
        int ThreadCount
        {
            get;
            set;
        }

        int RequestCount
        {
            get;
            set;
        }

        bool UseRecycleBin
        {
            get;
            set;
        }

        bool AllowSaveAs
        {
            get;
            set;
        }

        /// <summary>
        /// The adapter is a settable property, so it can be set or replaced after the operator is
        /// created.
        /// </summary>
        IFacFilterAdapter Adapter
        {
            get;
            set;
        }

        void ConnectFilter();

        void DisconnectFilter();

        void SetRemotePaths(String[] paths);

        void SetCacheDirectoryOfMsOffice();

        void SetTemporaryPaths(String[] paths);

        void ActivateFilter();
    }
}
