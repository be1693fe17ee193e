using System;
using System.ComponentModel.Composition;
using System.Reflection;
using JalvaDor.Contracts.Shell.ProductInformation;

namespace Services
{
	[Export(typeof(IProductInformationService))]
	internal sealed class ProductInformationService : IProductInformationService
	{
        #region Constructor

        public ProductInformationService()
        {
		}

		#endregion

		#region IProductInformationService

		public string Name
		{
			get
			{
				return "JalvaDor";
			}
		}

	    private static Assembly ProductAssembly => typeof(ProductInformationService).Assembly;

	    /// <summary>
	    /// Concurrent first reads may each compute the version, but each stores an equal value.
	    /// </summary>
	    private volatile Version m_NoCompatVersion;
        
        public Version Version
	    {
	        get
	        {
	            // The field is read once into a local so the null check and the return use the
	            // same value.
	            Version version = m_NoCompatVersion;
	            if (version == null)
	            {
	                var assembly = ProductAssembly;
	                m_NoCompatVersion = version = assembly.GetName().Version;
	            }

	            return version;
	        }
	    }

        public string InformationalVersion
		{
			get
			{
				// A fixed string, independent of the assembly Version above.
				return "3.0";
			}
		}

		public string Company
		{
			get
			{
				return "CalteBex / EvveRen";
			}
		}

        public string Copyright
        {
            get
            {
                // Expects the assembly to declare AssemblyCopyrightAttribute; the lookup result is
                // used without a null check.
                var copyrightAttr = (AssemblyCopyrightAttribute)ProductAssembly.GetCustomAttribute(typeof(AssemblyCopyrightAttribute));
                return copyrightAttr.Copyright;
            }
        }

        public string HomeUrl
		{
			get
			{
				return "http://www.product-home.example/JalvaDor";
			}
		}

		public string SupportUrl
		{
			get
			{
				return "mailto:support@vendor-support.example";
			}
		}

		#endregion
	}
}
