using Melvitia.ServiceUtils;

namespace Melvitia.CommunicationLibrary {
  public class CommunicationLog : Log {

    private static object oLock = new object();

    private static volatile CommunicationLog instance;

    public static CommunicationLog Instance {
      get {
        // Double-checked locking: the outer test avoids taking the lock once the instance exists,
        // and volatile keeps other threads from reading a half-built instance.
        if (instance == null) {
          lock (oLock) {
            if (instance == null) {
              instance = new CommunicationLog();
            }
          }
        }
        return instance;
      }
    }


    /// <summary>
    /// Private so that only Instance creates the single shared log.
    /// </summary>
    private CommunicationLog()
      :base() {
      WhatTypesToAppend = LOG_STANDARD;
    }


    /// <summary>
    /// Vlozi novz zaznam do protokolu
    /// </summary>
    /// <param name="type">Typ zaznamu do logu komunikace</param>
    /// <param name="msg">Text zpravy</param>
    public static void Append(LogTypeEnum type, string msg) {
      Instance.InternalAppend(type, msg);
    }


    /// <summary>
    /// Vlozeni zaznamu s extrahovanym tisknutelnym obrazem rozdanich dat
    /// do textove casti dat
    /// </summary>
    /// <param name="msg">Text zpravy</param>
    /// <param name="data">Data pouzita pro vytvoreni tisknutelne textove podoby</param>
    public static void AppendData(string msg, byte[] data) {
      Instance.InternalAppendData(msg, data, null);
    }
   

  } // End class

} // End namespace
