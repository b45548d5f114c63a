/*
 * Reads a public static string property of a resource class by name through reflection, so callers
 * can build resource keys at run time.
 */
#region

using System;
using System.Reflection;

#endregion

namespace CommonMxCommunication.ExtensionMethods
{
	public class ResourceHelper
	{
		public static string GetResourceLookup(Type resourceType, string resourceName)
		{
			if (resourceType != null && resourceName != null)
			{
				PropertyInfo property = resourceType.GetProperty(resourceName, BindingFlags.Public | BindingFlags.Static);

				if (property == null)
				{
					// ErrorCodeStringCollection catches this to skip codes that have no text.
					throw new InvalidOperationException(string.Format($"Resource Type Does Not Have Property"));
				}

				if (property.PropertyType != typeof(string))
				{
					throw new InvalidOperationException(string.Format($"Resource Property is Not String Type"));
				}

				return (string)property.GetValue(null,null);
			}

			// A null type or name returns null instead of throwing.
			return null;
		}
	}
}
