/*
 * Provides one process-wide OperationLog, created lazily and set to accept every log type, with a
 * static Append that forwards to it.
 */
using Melvitia.ServiceUtils;

namespace Melvitia.CommService.Logic
{
  public class OperationLog : Log
  {
    #region Singleton
    static object oLock = new object();

    private static volatile OperationLog instance;

    public static OperationLog Instance
    {
      get
      {
        if (instance == null)
        {
          lock (oLock)
          {
            // The second check inside the lock stops two threads that both passed the first check
            // from each creating an instance.
            if (instance == null)
              instance = new OperationLog();
          }
        }
        return instance;
      }
    }

    OperationLog()
      : base()
    {
      this.WhatTypesToAppend = Log.LOG_EVERYTHING;
    }
    #endregion

    #region Public methods
    public new static void Append(LogTypeEnum type, string msg)
    {
      OperationLog.Instance.InternalAppend(type, msg);
    }
    #endregion
  }
}
