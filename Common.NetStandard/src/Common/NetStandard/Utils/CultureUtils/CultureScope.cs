/*
 * Temporarily switches the current UI culture, and unless onlyUI is set also the current culture,
 * restoring the captured values on Dispose. It is meant for a using block.
 */
namespace Common.NetStandard.Utils.CultureUtils {

    using System;
    using System.Globalization;

    public sealed class CultureScope : IDisposable {

        private readonly CultureInfo _originalCulture;
        private readonly CultureInfo _originalUICulture;
        private readonly bool _onlyUI;

        public CultureScope(CultureInfo newCulture, bool onlyUI) {
            // Both cultures are captured even when onlyUI is set, but Dispose restores only the
            // ones the constructor changed.
            _originalCulture = CultureInfo.CurrentCulture;
            _originalUICulture = CultureInfo.CurrentUICulture;

            _onlyUI = onlyUI;
            if (!_onlyUI) {
                CultureInfo.CurrentCulture = newCulture;
            }
            CultureInfo.CurrentUICulture = newCulture;
        }

        public void Dispose() {
            if (!_onlyUI) {
                CultureInfo.CurrentCulture = _originalCulture;
            }
            CultureInfo.CurrentUICulture = _originalUICulture;
        }

    }

}
