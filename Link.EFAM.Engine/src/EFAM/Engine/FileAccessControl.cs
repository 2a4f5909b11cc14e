/*
 * Loads a filter operator from a DLL at run time and takes it through connect, configure, activate
 * and disconnect. The constructor builds a FacFilterAdapter from the credential, gets the
 * operator, copies thread, request, recycle-bin and save-as settings into it, and then gives it
 * the adapter. Activate connects the filter, gives it the share names and a list of per-user
 * temporary and application-data folders, and switches it on. Deactivate disconnects only after an
 * Activate has succeeded. The Behavior property keeps this class and the adapter pointing at the
 * same behavior object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.NetworkInformation;

using Link.EFAM.Core;

namespace Link.EFAM.Engine
{
    public class FileAccessControl
    {
        IFacFilterOperator m_fltOperator;
        FacFilterAdapter m_fltAdapter;
        IAccessControlBehavior m_behavior;

        /// <summary>
        /// Set to true only after ActivateFilter returns without throwing. Deactivate reads it, and
        /// so does the cleanup at the end of Activate.
        /// </summary>
        Boolean m_activated;

        public IAccessControlBehavior Behavior
        {
            get
            {
                return m_behavior;
            }

            set
            {
                m_behavior = value;
                // The adapter gets the same object, so the field and the adapter stay in step
                // after every assignment.
                m_fltAdapter.Behavior = value;
            }
        }

        /// <summary>
        /// Static and shared by all instances: the operator DLL is loaded on the first
        /// GetFacFilterOperator call, and later calls reuse it.
        /// </summary>
        static System.Reflection.Assembly m_assembly;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        static FileAccessControl()
        {
        }

        public FileAccessControl(Credential credential)
        {
            m_fltAdapter = new FacFilterAdapter(credential);
            m_fltOperator = GetFacFilterOperator();
            m_fltOperator.ThreadCount = 8;
            m_fltOperator.RequestCount = 5;
            m_fltOperator.UseRecycleBin = credential.UseRecycleBin;
            m_fltOperator.AllowSaveAs = credential.AllowSaveAs;
            m_fltOperator.Adapter = m_fltAdapter;
        }

        /// <summary>
        /// Chooses FltOptr32.dll when pointers are 4 bytes (a 32-bit process) and FltOptr64.dll
        /// otherwise. The file is loaded from the folder of the executing assembly, and the
        /// operator is created by its full type name. The cast throws InvalidCastException if the
        /// created object does not implement IFacFilterOperator.
        /// </summary>
        private static IFacFilterOperator GetFacFilterOperator()
        {
            String moduleName = "Link.EFAM.Engine.Filter.FacFilterOperator";

            if (m_assembly is null)
            {
                String dllName = IntPtr.Size == 4 ? "FltOptr32.dll" : "FltOptr64.dll";
                String path = null;

                path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                path = Path.Combine(path, dllName);
                m_assembly = System.Reflection.Assembly.LoadFile(path);
            }

            return (IFacFilterOperator)m_assembly.CreateInstance(moduleName);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void Prepare()
        {
        }

        /// <summary>
        /// The behavior hook runs before the filter is connected, so an exception from OnActivate
        /// leaves the filter untouched and needs no cleanup.
        /// </summary>
        public void Activate(List<String> shareNames)
        {
            if (shareNames == null)
            {
                throw new ArgumentNullException("shareNames");
            }

            List<String> tempPaths = new List<String>();
            String path = null;
            // Records whether ConnectFilter succeeded, so the finally block disconnects only a
            // connection this call opened.
            Boolean connected = false;

            if (m_behavior != null)
            {
                m_behavior.OnActivate(shareNames);
            }

            try
            {
                m_fltOperator.ConnectFilter();
                connected = true;

                // Up to four folders are collected: the user-level TEMP variable, InternetCache,
                // ApplicationData and LocalApplicationData. Any that resolve to null or empty are
                // skipped, so the array can hold fewer than four entries.
                path = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User);

                if (!String.IsNullOrEmpty(path))
                {
                    tempPaths.Add(path);
                }

                path = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);

                if (!String.IsNullOrEmpty(path))
                {
                    tempPaths.Add(path);
                }

                path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                if (!String.IsNullOrEmpty(path))
                {
                    tempPaths.Add(path);
                }

                path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                if (!String.IsNullOrEmpty(path))
                {
                    tempPaths.Add(path);
                }

                // These configuration calls run between ConnectFilter and ActivateFilter. If any
                // of them throws, m_activated stays unset and the finally block disconnects.
                m_fltOperator.SetRemotePaths(shareNames.ToArray());
                m_fltOperator.SetCacheDirectoryOfMsOffice();
                m_fltOperator.SetTemporaryPaths(tempPaths.ToArray());
                m_fltOperator.ActivateFilter();
                m_activated = true;
            }
            finally
            {
                // After a failure that follows a successful connect, the filter is disconnected.
                // Errors from that disconnect are swallowed, so the first exception is the one
                // that reaches the caller.
                if (!m_activated)
                {
                    if (connected)
                    {
                        try
                        {
                            m_fltOperator.DisconnectFilter();
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        public void Deactivate()
        {
            // Returns quietly when no Activate has completed.
            if (!m_activated)
            {
                return;
            }

            m_fltOperator.DisconnectFilter();
            // Cleared only if DisconnectFilter returns, so a disconnect that throws leaves the
            // object still marked active.
            m_activated = false;
        }
    }
}
