using System.IO;
using ObtaTia.DocumentLibrary.Services;

namespace ObtaTia.DocumentLibrary
{
	/// <summary>Readies a product's configurations before its main window opens.</summary>
	public class FirstRunInitializer
	{
		private readonly ServerVersion.Products product;

		public FirstRunInitializer(ServerVersion.Products product)
		{
			this.product = product;
		}

		public void PreLoadConfigurationFiles()
		{
			DocumentTreeHelper.LoadPlugins();
		}

		/// <summary>Sets the product and makes the folder of the form's settings.</summary>
		public void InitializeConfiguration(string formName)
		{
			ServerVersion.Product = product;
			if (Global.ApplicationDataFolder != null)
			{
				Directory.CreateDirectory(Path.Combine(Global.ApplicationDataFolder, formName));
			}
		}
	}
}
