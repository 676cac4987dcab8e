/*
 * Holds nullable logging switches in which null means "not set"; EvtLogBase treats an unset switch
 * as false. MergeIfNotSet fills only the unset switches from another instance, while CopyTo
 * overwrites every switch on the target.
 */
namespace Common.NetStandard.Services.EvtLog {

    public class EvtLogSettings {

        public bool? Enabled { get; set; }
        public bool? InfoVerboseEnabled { get; set; }
        public bool? WarningVerboseEnabled { get; set; }
        public bool? ErrorVerboseEnabled { get; set; }
        public bool? DebugVerboseEnabled { get; set; }

        public virtual void MergeIfNotSet(EvtLogSettings other) {
            // Values that are already set win. For example, a null Enabled merged with
            // other.Enabled = true becomes true, but an explicit false stays false. other must not
            // be null.
            if (!Enabled.HasValue) Enabled = other.Enabled;
            if (!InfoVerboseEnabled.HasValue) InfoVerboseEnabled = other.InfoVerboseEnabled;
            if (!WarningVerboseEnabled.HasValue) WarningVerboseEnabled = other.WarningVerboseEnabled;
            if (!ErrorVerboseEnabled.HasValue) ErrorVerboseEnabled = other.ErrorVerboseEnabled;
            if (!DebugVerboseEnabled.HasValue) DebugVerboseEnabled = other.DebugVerboseEnabled;
        }

        public virtual void CopyTo(EvtLogSettings target) {
            // Nulls are copied too, so a target's switches that were set can be cleared back to
            // unset.
            target.Enabled = Enabled;
            target.InfoVerboseEnabled = InfoVerboseEnabled;
            target.WarningVerboseEnabled = WarningVerboseEnabled;
            target.ErrorVerboseEnabled = ErrorVerboseEnabled;
            target.DebugVerboseEnabled = DebugVerboseEnabled;
        }

    }

}
