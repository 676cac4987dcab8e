using System;

namespace Melvitia.ServiceUtils
{
    /// <summary>
    /// Types of log lines. Flags, so that Log.WhatTypesToAppend can hold a set of them.
    /// Other spellings used by callers are aliases of the same value.
    /// </summary>
    [Flags]
    public enum LogTypeEnum
    {
        /// <summary>
        /// Each base type has a bit of its own so that sets combine; a new type needs an unused
        /// bit, e.g. 0x20.
        /// </summary>
        Error = 0x01,
        ERROR = Error,
        msgError = Error,
        ErrorOutputMessage = Error,

        Warning = 0x02,

        DevCommEvents = 0x04,

        Debug = 0x08,
        DEBUG = Debug,
        DebugInfo = Debug,

        EXTRA_DEBUG = 0x10,
    }
}
