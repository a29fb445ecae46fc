/*
 * Reaches editor types named by constant strings through reflection, so nothing binds to them at
 * compile time. InvokeStaticMethod calls one static, parameterless method. ReadProjectNames gets
 * an entry count and, between optional begin and end calls, fetches each entry into a reused
 * struct instance. It keeps the trimmed names whose flags hit a fixed bit mask. A missing type,
 * method or field ends the work early, and exceptions are logged rather than thrown. Callers
 * therefore always get a list, possibly empty or holding only the entries read before a failure.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TicketProcessing;

namespace Common
{
    internal static class ReflectionScanner
    {
        private const int NamespaceKindFlag = 1;
        private const int RegularPriorityFlag = 2;
        private const int PlatformScopeFlag = 16;
        private const int PlatformScopeExtendedFlag = 256;
        private const int DomainScopeFlag = 2048;
        private const int DomainScopeExtendedFlag = 8192;
        /// <summary>
        /// The mask combines 1, 2, 16, 256, 2048 and 8192, which is 10515, so an entry is kept if
        /// any one of those bits is set.
        /// </summary>
        private const int NamespaceKindMask = NamespaceKindFlag | RegularPriorityFlag | PlatformScopeFlag | PlatformScopeExtendedFlag | DomainScopeFlag | DomainScopeExtendedFlag;

        internal static void InvokeStaticMethod()
        {
            try
            {
                // Type.GetType returns null when the name cannot be resolved, which is treated as
                // nothing to do.
                var usingEditorType = Type.GetType(NimbleConstants.USING_EDITOR_TYPE);
                if (usingEditorType == null)
                {
                    return;
                }

                var updateUsingsMethod = usingEditorType.GetMethod(NimbleConstants.USING_EDITOR_UPDATE_USINGS_METHOD, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                // A null target is passed because the method is static; a missing method is
                // silently skipped.
                updateUsingsMethod?.Invoke(null, null);
            }
            catch (Exception ex)
            {
                Logger.LogDetail($"{NimbleConstants.USING_TRIGGER_FAILED_LOG}{ex.Message}");
            }
        }

        internal static List<string> ReadProjectNames()
        {
            var usings = new List<string>();
            const int namespaceKind = NamespaceKindMask;

            try
            {
                var usingEditorType = Type.GetType(NimbleConstants.USING_EDITOR_TYPE);
                var usingTypeStruct = Type.GetType(NimbleConstants.USING_TYPE_STRUCT);
                if (usingEditorType == null || usingTypeStruct == null)
                {
                    return usings;
                }

                var getCountMethod = usingEditorType.GetMethod(NimbleConstants.USING_EDITOR_GET_COUNT_METHOD, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                var getUsingDeclarationMethod = usingEditorType.GetMethod(NimbleConstants.USING_EDITOR_GET_DECLARATION_METHOD, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                if (getCountMethod == null || getUsingDeclarationMethod == null)
                {
                    return usings;
                }

                int usingCount = (int)getCountMethod.Invoke(null, null);
                // One instance is created once and passed again for every index, not a new one per
                // entry.
                var emptyUsingTypeStruct = Activator.CreateInstance(usingTypeStruct);
                var namespaceField = usingTypeStruct.GetField(NimbleConstants.USING_TYPE_NAMESPACE_FIELD, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                var flagsField = usingTypeStruct.GetField(NimbleConstants.USING_TYPE_FLAGS_FIELD, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (namespaceField == null || flagsField == null)
                {
                    return usings;
                }

                var beginCMethod = usingEditorType.GetMethod(NimbleConstants.USING_EDITOR_BEGIN_C_METHOD, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                var endCMethod = usingEditorType.GetMethod(NimbleConstants.USING_EDITOR_END_C_METHOD, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                // The begin and end calls each run only if found. The end call sits in finally, so
                // it still runs when a per-entry call throws.
                beginCMethod?.Invoke(null, null);
                try
                {
                    for (int i = 0; i < usingCount; i++)
                    {
                        bool hasUsing = (bool)getUsingDeclarationMethod.Invoke(null, new object[] { i, emptyUsingTypeStruct });

                        // Flags are read from the same instance after each call and tested against
                        // the mask. A value of 4 gives 4 & 10515 = 0 and is skipped; 18 gives 18
                        // and is kept.
                        if (hasUsing && (Convert.ToInt32(flagsField.GetValue(emptyUsingTypeStruct)) & namespaceKind) != 0)
                        {
                            var usingName = namespaceField.GetValue(emptyUsingTypeStruct) as string;
                            // Blank names are dropped and others trimmed; duplicates are kept.
                            if (!string.IsNullOrWhiteSpace(usingName))
                            {
                                usings.Add(usingName.Trim());
                            }
                        }
                    }
                }
                finally
                {
                    endCMethod?.Invoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Logger.LogDetail($"{NimbleConstants.USING_COLLECTION_FAILED_LOG}{ex.Message}");
            }

            return usings;
        }
    }
}
