/*
 * Works out once, in the static constructor, whether the assembly holding Node allows partially
 * trusted callers, and serves that cached answer. The check needs a runtime major version of at
 * least 4 and an AllowPartiallyTrustedCallers attribute on the assembly. It returns false early if
 * a SecurityTransparentAttribute from the security assembly has a Scope other than 2, and any
 * exception also gives false.
 */
using System;
using System.Reflection;
using System.Security;
using QuataVik.FlexibleTreeView.Nodes;

internal static class PartialTrustChecker
{
    private static readonly bool IsPartiallyTrusted;

    static PartialTrustChecker()
    {
        IsPartiallyTrusted = GetIsPartiallyTrusted();
    }

    private static bool GetIsPartiallyTrusted()
    {
        try
        {
            if (Environment.Version.Major < 4)
                return false;

            var thisAssembly = typeof(Node).Assembly;

            // The assembly defining SecurityCriticalAttribute is the reference for spotting
            // attributes from the platform's security library.
            var securityAssembly = typeof(SecurityCriticalAttribute).Assembly;

            var customAttributes = thisAssembly.GetCustomAttributes(false);

            var isPartiallyTrusted = false;

            foreach (var customAttribute in customAttributes)
            {
                if (customAttribute is AllowPartiallyTrustedCallersAttribute)
                {
                    isPartiallyTrusted = true;
                    // Scanning goes on after a match, because a later transparency attribute can
                    // still force false.
                    continue;
                }

                var customAttributeType = customAttribute.GetType();

                // The attribute is matched by full name and assembly, and Scope is read by
                // reflection and cast to byte.
                if (customAttributeType.Assembly == securityAssembly)
                    if (string.Equals(customAttributeType.FullName, "System.Security.SecurityTransparentAttribute", StringComparison.Ordinal))
                        if ((byte)customAttributeType.GetProperty("Scope").GetValue(customAttribute, null) != 2)
                            return false;
            }

            return isPartiallyTrusted;
        }
        catch
        {
            // Any failure during reflection is treated as not partially trusted.
            return false;
        }
    }

    public static bool IsPartialTrustAllowed()
    {
        return IsPartiallyTrusted;
    }
}
