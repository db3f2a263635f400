using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[DebuggerNonUserCode]
internal sealed class Resources2
{
	private static ResourceManager resourceManager;
	private static CultureInfo resourceCulture;

	internal Resources2()
	{
	}

	internal static ResourceManager GetResourceManager()
	{
		if (object.ReferenceEquals(resourceManager, null))
		{
			ResourceManager manager = new ResourceManager("TotalSecurity.Properties.Resources", typeof(Resources2).Assembly);
			resourceManager = manager;
		}
		return resourceManager;
	}

	internal static CultureInfo GetCulture()
	{
		return resourceCulture;
	}

	internal static void SetCulture(CultureInfo value)
	{
		resourceCulture = value;
	}

	internal static Icon GetIconOne()
	{
		object obj = GetResourceManager().GetObject("_1", resourceCulture);
		return (Icon)obj;
	}

	internal static Icon GetIconTwo()
	{
		object obj = GetResourceManager().GetObject("_2", resourceCulture);
		return (Icon)obj;
	}

	internal static Icon GetIconThree()
	{
		object obj = GetResourceManager().GetObject("_3", resourceCulture);
		return (Icon)obj;
	}

	internal static Icon GetIconFour()
	{
		object obj = GetResourceManager().GetObject("_4", resourceCulture);
		return (Icon)obj;
	}

	internal static Icon GetApplicationIcon()
	{
		object obj = GetResourceManager().GetObject("application", resourceCulture);
		return (Icon)obj;
	}

	internal static Icon GetApplication256Icon()
	{
		object obj = GetResourceManager().GetObject("Application256", resourceCulture);
		return (Icon)obj;
	}

	internal static byte[] GetAvpcvData()
	{
		object obj = GetResourceManager().GetObject("AVPCV", resourceCulture);
		return (byte[])obj;
	}

	internal static Bitmap GetFaceBitmap()
	{
		object obj = GetResourceManager().GetObject("face", resourceCulture);
		return (Bitmap)obj;
	}

	internal static Bitmap GetStartupDefaultBitmap()
	{
		object obj = GetResourceManager().GetObject("startup_default", resourceCulture);
		return (Bitmap)obj;
	}
}
