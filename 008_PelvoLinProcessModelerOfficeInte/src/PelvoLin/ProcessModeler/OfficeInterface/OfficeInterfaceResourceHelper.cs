namespace PelvoLin.ProcessModeler.OfficeInterface
{
    using PelvoLin.ProcessModeler.Common.Localization;

    /// <summary>Helper for all Localizable resources in the Office interface.</summary>
    public class OfficeInterfaceResourceHelper : ResourceHelper
    {
        /// <summary>Instance.</summary>
        private static OfficeInterfaceResourceHelper instance;

        /// <summary>Initializes a new instance of the OfficeInterfaceResourceHelper class.</summary>
        private OfficeInterfaceResourceHelper() : base(
            "PelvoLin.ProcessModeler.OfficeInterface.Resources.OfficeInterfaceResources", 
            System.Reflection.Assembly.GetExecutingAssembly())
        {
        }

        /// <summary>Gets the class' resource helper's instance.</summary>
        /// <value>Class' resource helper's instance.</value>
        public static OfficeInterfaceResourceHelper Instance
        {
            get
            {
                // The helper is built on first access, not when the type loads, so nothing is
                // created until a localized string is first requested.
                if (instance == null)
                {
                    instance = new OfficeInterfaceResourceHelper();
                }

                // Every later call returns this same object.
                return instance;
            }
        }
    }
}
