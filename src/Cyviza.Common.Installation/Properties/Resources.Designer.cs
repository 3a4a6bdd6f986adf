namespace Cyviza.Common.Installation.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Cyviza.Common.Installation.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ComponentNotRequiredOn32BitOS
        {
            get
            {
                return ResourceManager.GetString("ComponentNotRequiredOn32BitOS", resourceCulture);
            }
        }

        internal static string NoProductLicencedRequiringComponent
        {
            get
            {
                return ResourceManager.GetString("NoProductLicencedRequiringComponent", resourceCulture);
            }
        }

        internal static string OleDbProviderx64IsInstalled
        {
            get
            {
                return ResourceManager.GetString("OleDbProviderx64IsInstalled", resourceCulture);
            }
        }

        internal static string OleDbProviderx64NotInstalled
        {
            get
            {
                return ResourceManager.GetString("OleDbProviderx64NotInstalled", resourceCulture);
            }
        }

        internal static string NoEligibleLicencesAvailable
        {
            get
            {
                return ResourceManager.GetString("NoEligibleLicencesAvailable", resourceCulture);
            }
        }

        internal static string ComponentOnlyRequiredForCodeMeter
        {
            get
            {
                return ResourceManager.GetString("ComponentOnlyRequiredForCodeMeter", resourceCulture);
            }
        }

        internal static string ComponentOnlyRequiredForSentinel
        {
            get
            {
                return ResourceManager.GetString("ComponentOnlyRequiredForSentinel", resourceCulture);
            }
        }

        internal static string CloudLicenceReady
        {
            get
            {
                return ResourceManager.GetString("CloudLicenceReady", resourceCulture);
            }
        }

        internal static string CloudLicenceErrorInvalidCredentials
        {
            get
            {
                return ResourceManager.GetString("CloudLicenceErrorInvalidCredentials", resourceCulture);
            }
        }

        internal static string CloudLicenceErrorDeactivated
        {
            get
            {
                return ResourceManager.GetString("CloudLicenceErrorDeactivated", resourceCulture);
            }
        }

        internal static string CloudLicenceErrorContainerNotFound
        {
            get
            {
                return ResourceManager.GetString("CloudLicenceErrorContainerNotFound", resourceCulture);
            }
        }

        internal static string CloudLicenceError
        {
            get
            {
                return ResourceManager.GetString("CloudLicenceError", resourceCulture);
            }
        }
    }
}
