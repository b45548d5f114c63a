/*
 * Shared contract for both settings classes, exposing only a title.
 */
using System.Runtime.Serialization;

namespace CalibrationUtilityTool.Interaction
{
	public interface ICommunicationSettings
	{
		[DataMember]
		string Title { get; set; }
	}
}
