/*
 * Declares two enums of session options, default audience and login behaviour, each implicitly
 * numbered from zero.
 */
using UnityEngine;

namespace Prime31
{
    public enum FacebookSessionDefaultAudience
    {
        None,
        OnlyMe,
        Friends,
        Everyone
    }
    public enum FacebookSessionLoginBehavior
    {
        SSO_ONLY,
        SSO_WITH_FALLBACK,
        SUPPRESS_SSO
    }
}
