/*
 * Per-response flags that steer error checking and retrying, plus a text dump of them for logging.
 * A new response checks error responses but repeats nothing, and has an empty list of response
 * codes. Controller.GeneralCommand reads RepeatAttemptIfUnexpectedResponseDetected: when it is
 * false, an UnexpectedResponse error is rethrown at once instead of being retried.
 */
using System;
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols {
  public abstract class Response :  IDebugStringClass {

    private byte[] errorResponseRepeatForResponseCodes;


    public Response() {
      PerformErrorResponseCheck = true;
      RepeatAttemptIfErrorResponseDetected = false;
      ErrorResponseRepeatForResponseCodes = new byte[0];
      RepeatAttemptIfUnexpectedResponseDetected = false;
    }


    public bool PerformErrorResponseCheck { get; set; }

    public bool RepeatAttemptIfErrorResponseDetected { get; set; }

    /// <summary>
    /// A null value is stored as an empty array, so readers always get an array. For example,
    /// setting null and then calling ToDebugString prints an empty hex string after the label.
    /// </summary>
    public byte[] ErrorResponseRepeatForResponseCodes {
      get {
        return errorResponseRepeatForResponseCodes;
      }
      set {
        if (value == null) {
          errorResponseRepeatForResponseCodes = new byte[0];
        } else {
          errorResponseRepeatForResponseCodes = value;
        }        
      }
    }


    /// <summary>
    /// Flag that indicates whether to repeat the request again if an response is encountered that is really received, but is unexpected (see Protocol.CheckUnexpectedResponse)
    /// </summary>
    public bool RepeatAttemptIfUnexpectedResponseDetected { get; set; }

    /// <summary>
    /// Lists the four flags one per line, in the order they are declared.
    /// </summary>
    public virtual string ToDebugString() {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine(string.Format("PerformErrorResponseCheck: {0}", PerformErrorResponseCheck));
      sb.AppendLine(string.Format("RepeatAttemptIfErrorResponseDetected: {0}", RepeatAttemptIfErrorResponseDetected));
      sb.AppendLine(string.Format("errorResponseRepeatForResponseCodes: {0}", errorResponseRepeatForResponseCodes != null ? BitConverter.ToString(errorResponseRepeatForResponseCodes) : "NULL"));
      sb.AppendLine(string.Format("RepeatAttemptIfUnexpectedResponseDetected: {0}", RepeatAttemptIfUnexpectedResponseDetected));
      return sb.ToString();
    }


  }
}
