/*
 * Maps names to process kinds with case-insensitive ordinal keys and an initial capacity of 128.
 */
using System;
using System.Collections.Generic;

namespace Link.EFAM.Engine
{
    public class ProcessKindDictionary : Dictionary<string, Common.ProcessKind>
	{
        public ProcessKindDictionary()
            : base(128, StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
