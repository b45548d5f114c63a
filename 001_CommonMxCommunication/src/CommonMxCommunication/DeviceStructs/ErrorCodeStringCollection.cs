/*
 * Builds, once per process in the static constructor, a lookup from device error codes to
 * localized texts taken from ErrorCodeResources.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Adjustment.CommonMxCommunication.Properties;
using CommonMxCommunication.ExtensionMethods;

#endregion

namespace CommonMxCommunication.DeviceStructs
{
	public static class ErrorCodeStringCollection
	{
		static ErrorCodeStringCollection()
		{
			Strings = new Dictionary<int, string>();
			Strings.Add(0, ErrorCodeResources.Err);

			// Codes 246 through 255 and code 240 are tried, by looking up a property named "Err"
			// plus the code.
			var listOfIndexes = Enumerable.Range(246, 10).Concat(new[] {240});

			foreach (var index in listOfIndexes)
			{
				try
				{
					// ResourceHelper throws InvalidOperationException when the property is missing
					// or is not a string. The empty catch then skips that code, so only codes that
					// have a text get a key.
					var stringValue = ResourceHelper.GetResourceLookup(typeof(ErrorCodeResources), string.Format($"Err{index}"));
					Strings.Add(index, stringValue);
				}
				catch (Exception)
				{
				}
			}
		}

		public static Dictionary<int, string> Strings { get; private set; }
	}
}
