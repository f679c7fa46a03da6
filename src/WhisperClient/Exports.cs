/*
 * Shorthand constants for ComLight marshal directions: `impl` marshals toward managed code, and
 * `callback` marshals toward native code.
 */
using ComLight;

namespace WhisperClient
{
    static class Exports
    {
        public const eMarshalDirection impl = eMarshalDirection.ToManaged;
        public const eMarshalDirection callback = eMarshalDirection.ToNative;
    }
}
