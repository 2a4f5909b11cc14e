/*
 * Strongly typed access to the assembly's embedded string resources. Each property looks up the
 * string whose key equals its name through one ResourceManager that is created on first use, and
 * it applies the Culture override when one is set.
 */
namespace Link.EFAM.Engine.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Created lazily by the ResourceManager property and reused for every later lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null until set; with a null culture the ResourceManager uses the current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Link.EFAM.Engine.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// The key passed to GetString must match an entry in the resource file; renaming the
        /// property or the entry alone makes the lookup return null.
        /// </summary>
        internal static string Argument_EmptyString {
            get {
                return ResourceManager.GetString("Argument_EmptyString", resourceCulture);
            }
        }
        
        internal static string Argument_NullOrEmptyString {
            get {
                return ResourceManager.GetString("Argument_NullOrEmptyString", resourceCulture);
            }
        }
        
        /// <summary>
        /// Used by FacFilterAdapter.WriteLog as the message when path holds only whitespace.
        /// </summary>
        internal static string Argument_WhiteSpaceString {
            get {
                return ResourceManager.GetString("Argument_WhiteSpaceString", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each access runs a fresh GetString lookup, so a changed Culture takes effect on the next
        /// read.
        /// </summary>
        internal static string Error_ADAccountExpired {
            get {
                return ResourceManager.GetString("Error_ADAccountExpired", resourceCulture);
            }
        }
        
        internal static string Error_AlreadyAddedInCollection {
            get {
                return ResourceManager.GetString("Error_AlreadyAddedInCollection", resourceCulture);
            }
        }
        
        internal static string Error_DomainNameMismatch {
            get {
                return ResourceManager.GetString("Error_DomainNameMismatch", resourceCulture);
            }
        }
        
        internal static string Error_FileAlreadyExists {
            get {
                return ResourceManager.GetString("Error_FileAlreadyExists", resourceCulture);
            }
        }
        
        internal static string Error_FileNotFound {
            get {
                return ResourceManager.GetString("Error_FileNotFound", resourceCulture);
            }
        }
        
        internal static string Error_InactiveUser {
            get {
                return ResourceManager.GetString("Error_InactiveUser", resourceCulture);
            }
        }
        
        internal static string Error_InvalidPassword {
            get {
                return ResourceManager.GetString("Error_InvalidPassword", resourceCulture);
            }
        }
        
        internal static string Error_InvalidProperty {
            get {
                return ResourceManager.GetString("Error_InvalidProperty", resourceCulture);
            }
        }
        
        internal static string Error_LDAPNotFound {
            get {
                return ResourceManager.GetString("Error_LDAPNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        /// The text lives only in the resource file, so callers that format it depend on its
        /// placeholders matching their arguments.
        /// </summary>
        internal static string Error_OutOfRangeParameter_Gt {
            get {
                return ResourceManager.GetString("Error_OutOfRangeParameter_Gt", resourceCulture);
            }
        }
        
        internal static string Error_OutOfRangeProperty_Gt {
            get {
                return ResourceManager.GetString("Error_OutOfRangeProperty_Gt", resourceCulture);
            }
        }
        
        internal static string Error_OutOfRangeProperty_GtOrEq {
            get {
                return ResourceManager.GetString("Error_OutOfRangeProperty_GtOrEq", resourceCulture);
            }
        }
        
        internal static string Error_PasswordExpired {
            get {
                return ResourceManager.GetString("Error_PasswordExpired", resourceCulture);
            }
        }
        
        internal static string Error_RestrictedIPAddress {
            get {
                return ResourceManager.GetString("Error_RestrictedIPAddress", resourceCulture);
            }
        }
        
        internal static string Error_RestrictedMACAddress {
            get {
                return ResourceManager.GetString("Error_RestrictedMACAddress", resourceCulture);
            }
        }
        
        internal static string Error_UserNotFound {
            get {
                return ResourceManager.GetString("Error_UserNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every accessor here, returns null rather than throwing when the key is absent for
        /// the culture and its fallbacks.
        /// </summary>
        internal static string UnauthorizedAccess_Path {
            get {
                return ResourceManager.GetString("UnauthorizedAccess_Path", resourceCulture);
            }
        }
    }
}
