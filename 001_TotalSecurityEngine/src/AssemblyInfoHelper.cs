/*
 * Reads metadata through reflection from the entry assembly and from attributes on enum members,
 * and returns it as text. The assembly helpers return the GUID or the title, falling back to an
 * empty string or the file name. The enum helpers find the field whose name matches the value and
 * read the first matching attribute, or return the value's own name when there is none.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

public static class AssemblyInfoHelper
{
	public static string GetInstallGuid()
	{
		object[] customAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(GuidAttribute), false);
		// When the entry assembly has no GuidAttribute, the caller gets an empty string rather
		// than an exception.
		if (customAttributes.Length == 0)
		{
			return string.Empty;
		}
		return ((GuidAttribute)customAttributes[0]).Value;
	}

	public static string GetAssemblyTitle()
	{
		object[] customAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
		if (customAttributes.Length > 0)
		{
			AssemblyTitleAttribute assemblyTitleAttribute = (AssemblyTitleAttribute)customAttributes[0];
			// An empty title is treated as absent, so it falls through to the file-name fallback.
			if (assemblyTitleAttribute.Title != string.Empty)
			{
				return assemblyTitleAttribute.Title;
			}
		}
		// Takes the file name from the CodeBase URI and drops its extension, so a path ending in
		// "App.exe" gives "App".
		return Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().CodeBase);
	}
}

public sealed class EnumAttributeReader
{
	public static string GetLabel<T>(Enum enumObj)
	{
		FieldInfo field = enumObj.GetType().GetField(enumObj.ToString());
		// Attributes are filtered by T but cast to LabelAttribute[], so T is expected to be
		// LabelAttribute or a type derived from it.
		LabelAttribute[] array = (LabelAttribute[])field.GetCustomAttributes(typeof(T), false);
		if (array.Length > 0)
		{
			return array[0].GetLabel();
		}
		// Every helper in this class falls back the same way: an enum value Red with no attribute
		// returns "Red".
		return enumObj.ToString();
	}

	public static string GetLabel(Enum enumObj)
	{
		FieldInfo field = enumObj.GetType().GetField(enumObj.ToString());
		LabelAttribute[] array = (LabelAttribute[])field.GetCustomAttributes(typeof(LabelAttribute), false);
		if (array.Length > 0)
		{
			return array[0].GetLabel();
		}
		return enumObj.ToString();
	}

	public static string GetCode(Enum enumObj)
	{
		FieldInfo field = enumObj.GetType().GetField(enumObj.ToString());
		StringTagAttribute[] array = (StringTagAttribute[])field.GetCustomAttributes(typeof(StringTagAttribute), false);
		if (array.Length > 0)
		{
			return array[0].GetTagValue();
		}
		return enumObj.ToString();
	}

	public static string GetText(Enum enumObj)
	{
		FieldInfo field = enumObj.GetType().GetField(enumObj.ToString());
		BindingNameAttribute[] array = (BindingNameAttribute[])field.GetCustomAttributes(typeof(BindingNameAttribute), false);
		if (array.Length > 0)
		{
			return array[0].GetBindingName();
		}
		return enumObj.ToString();
	}

	public static string GetHelp(Enum enumObj)
	{
		FieldInfo field = enumObj.GetType().GetField(enumObj.ToString());
		EnumHelpAttribute[] array = (EnumHelpAttribute[])field.GetCustomAttributes(typeof(EnumHelpAttribute), false);
		if (array.Length > 0)
		{
			return array[0].GetHelpText();
		}
		return enumObj.ToString();
	}
}
